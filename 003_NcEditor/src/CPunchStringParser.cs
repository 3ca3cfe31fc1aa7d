/*
 * Runs small punching scripts for the Z axis, one command at a time, in ExecuteOneCode: Delay,
 * OpenPort, ClosePort, WaitPort, MoveGivenDis, #name=expression and G65{...}H=n. A parser made
 * with the public constructor owns a background worker thread. The worker sleeps until
 * AnalyzeAndExecute signals it, then walks m_strCodes and checks the stop and pause flags before
 * every command. When a flag is set, it halts the Z move and runs the after-stop or after-pause
 * commands instead. State changes of channel 0 drive those flags, and a MoveGivenDis command
 * blocks the worker until Continue or a state change sets the continuing event.
 */
namespace NcEditor
{
	using System;
	using System.Runtime.InteropServices;
	using System.Threading;
	using Bravevia.MotionControl.Core;
	using Bravevia.Utility;

	/// <summary>
	/// Windows tick counter and Sleep, used by the Delay polling loop; the tick counter also times
	/// WaitPort.
	/// </summary>
	internal static class NativeMethods
	{
		[DllImport("kernel32.dll")]
		public static extern uint GetTickCount();

		[DllImport("kernel32.dll")]
		public static extern void Sleep(uint dwMilliseconds);
	}

	/// <summary>
	/// 穿孔G字符串解析类
	/// </summary>
	public class PunchStringParser : IDisposable
	{
		/// <summary>
		/// Commands the worker runs on each request; replaced by SetCodes and set to null by
		/// DeleteParser.
		/// </summary>
		private string[] m_strCodes;	//无刀补G代码
		private string[] m_strCodesAfterPausing;	//无刀补G代码， Function main这段代码在遇到跳步时自动执行
		/// <summary>
		/// Commands run instead of the rest of the script once the stop flag is seen; PunchAction
		/// passes the same array to both of its parsers.
		/// </summary>
		private string[] m_strCodesAfterStopping;
		/// <summary>
		/// Background thread, so it does not keep the process alive; it loops in ThreadProcess.
		/// </summary>
		private Thread m_pThread;
		/// <summary>
		/// Set by AnalyzeAndExecute to wake the worker for a new run.
		/// </summary>
		private AutoResetEvent m_pDoingResetEvent;
		/// <summary>
		/// Releases a worker blocked in MoveGivenDis; set by Continue, by AnalyzeAndExecute and by
		/// the Lock and Idle channel states.
		/// </summary>
		private AutoResetEvent m_pContinuingResetEvent;//停止之后才继续
		//如果是停止状态，则进行下一次IoicSingleStep时要停止汇报
		bool m_bIsStopping;
		/// <summary>
		/// Set when the channel enters Lock, or by AnalyzeAndExecute to end a run; the run then
		/// leaves through the after-pause commands.
		/// </summary>
		bool m_bIsPausing;
		/// <summary>
		/// Channel0Changed ignores every state change while this is false.
		/// </summary>
		bool m_bIsParsing;
		readonly object m_pRequestLock = new object();
		/// <summary>
		/// Counts AnalyzeAndExecute calls, so a finishing run can tell whether a newer request
		/// arrived and must not clear m_bIsParsing.
		/// </summary>
		int m_nRequestCount;
		/// <summary>
		/// Receives (distance, speed) to start a Z move.
		/// </summary>
		public Action<double, double> m_actionMoveGivenDis;
		/// <summary>
		/// Aborts the running Z move before after-pause or after-stop commands run.
		/// </summary>
		public Action m_actionStopMoveGivenDis;

		public PunchStringParser(string[] strActions_,
			string[] strCodesAfterPausing_, string[] strCodesAfterStop)
		{
			// The thread starts before the arrays below are assigned, but it blocks on
			// m_pDoingResetEvent until the first AnalyzeAndExecute.
			m_pThread = new Thread(new ThreadStart(ThreadProcess));
			m_pThread.IsBackground = true;
            m_pDoingResetEvent = new AutoResetEvent(false);
			m_pContinuingResetEvent = new AutoResetEvent(false);
			m_pThread.Start();
			m_strCodes = strActions_;
			m_strCodesAfterPausing = strCodesAfterPausing_;
			m_strCodesAfterStopping = strCodesAfterStop;
			m_bIsStopping = true;
			//OCI 会在执行G代码的线程触发以下事件
			MCRuntime.Instance.CurrentKernel.Channels[0].StateChanged += Channel0Changed;
		}
		/// <summary>
		/// 命令的动作（CommandAction、暂停后动作、继续前动作）用的解析器：不起线程，也不随通道停止或暂停
		/// </summary>
		private PunchStringParser()
		{
		}

		/// <summary>
		/// 执行命令的一个动作：Delay、OpenPort、ClosePort、WaitPort、#变量=算式、G65 循环
		/// </summary>
		public static void DoAction(string strAction_)
		{
			// This instance has no thread and its flags stay false, so Delay and WaitPort always
			// run to their time limit.
			new PunchStringParser().ExecuteOneCode(strAction_);
		}

		/// <summary>
		/// 数值，或 #名称 所指参数的值（命令的属性用）
		/// </summary>
		internal static double GetValue(string strValue_)
		{
			// A #name is replaced by that parameter's value text; anything else is parsed as a
			// number, e.g. "2.5" gives 2.5.
			return Double.Parse(GetNamedParameterValueString(strValue_) ?? strValue_);
		}

		public void SetCodes(string[] strCodes_)
		{
			m_strCodes = strCodes_;
		}
		public void SetAfterPauseActions(string[] strAfterPauseActions_)
		{
			m_strCodesAfterPausing = strAfterPauseActions_;
		}
		public void SetAfterStopActions(string[] strAfterStopActions_)
		{
			m_strCodesAfterStopping = strAfterStopActions_;
		}
		public void DeleteParser()//释放数据
		{
			if (m_strCodes != null)
			{
				for (int i = 0; i < m_strCodes.Length; i++)
				{
					m_strCodes[i] = null;
				}
			}
			m_strCodes = null;
		}
		/// <summary>
		/// Setting both flags and the continuing event first wakes a run already in progress from
		/// any MoveGivenDis wait. That run then leaves at its next step through the pause branch,
		/// because pause is checked first. The worker clears the flags again when it takes up the
		/// new request.
		/// </summary>
		public void AnalyzeAndExecute()
		{//analyse 分析
			m_bIsStopping = true; //先停止，再分析，前提是当前不在分析过程的时候
			m_bIsPausing = true; //先停止，再分析，前提是当前不在分析过程的时候
			m_pContinuingResetEvent.Set();
			// The count and the event change under the lock the worker uses for its snapshot and
			// Reset, so a Set cannot fall between those two.
			lock (m_pRequestLock)
			{
				m_bIsParsing = true; //正在分析，即Execute在运行
				m_nRequestCount++;
				m_pDoingResetEvent.Set();
			}
		}
		public void Continue()
		{
			m_pContinuingResetEvent.Set();
		}

		/// <summary>
		/// Runs on the thread that executes G code. Running after a pause starts the whole script
		/// again; Lock pauses; Idle stops and ends parsing.
		/// </summary>
		void Channel0Changed(object o, ChannelStateChangeEventArgs e)
		{
			if (m_bIsParsing == true)
			{
				if (e.NewState == ChannelState.Running)//继续运行
				{
					m_bIsStopping = false;
					if (m_bIsPausing == true)
					{
                        // Restarts from the first command, not from the command where the pause
                        // happened.
                        AnalyzeAndExecute();    
					}
					m_bIsPausing = false;
				}
				else if (e.NewState == ChannelState.Lock)//从运行中进入跳步状态
				{//G04 Rx 跳步才触发 m_bIsParsing == true
					m_bIsPausing = true;
					m_bIsStopping = false;
					// Wakes a MoveGivenDis wait so the worker can reach its pause check.
					m_pContinuingResetEvent.Set();
				}
				else if (e.NewState == ChannelState.Idle)
				{
					m_bIsStopping = true;
					m_bIsPausing = false;
					m_pContinuingResetEvent.Set();
					m_bIsParsing = false;
				}
			}
		}

        private void ThreadProcess()
        {
            while (true)
            {
                // Several AnalyzeAndExecute calls before this wake-up collapse into one run, since
                // only the latest count is kept.
                m_pDoingResetEvent.WaitOne();
                int nRequest;
                lock (m_pRequestLock)
                {
                    nRequest = m_nRequestCount;
                    m_pDoingResetEvent.Reset();
                }
                m_bIsStopping = false;
                m_bIsPausing = false;
                // Drops any Continue left from earlier so the first MoveGivenDis waits for its own
                // move.
                m_pContinuingResetEvent.Reset();    // 重设
                bool bInterrupted = false;
                foreach (string strAction in m_strCodes)
                {
                    // Flags are checked only between commands; Delay and WaitPort also poll them,
                    // MoveGivenDis sees them only after the continuing event is set.
                    if (m_bIsPausing == true)
                    {   //暂停
                        if (m_actionStopMoveGivenDis != null)
                        {
                            m_actionStopMoveGivenDis();
                        }
                        foreach (string strActionAfterPausing in m_strCodesAfterPausing)
                        {
                            ExecuteOneCode(strActionAfterPausing);
                        }
                        bInterrupted = true;
                        break;
                    }
                    if (m_bIsStopping == true)//按下了停止按钮
                    {
                        if (m_actionStopMoveGivenDis != null)
                        {
                            m_actionStopMoveGivenDis();
                        }
                        foreach (string strActionAfterStopping in m_strCodesAfterStopping)
                        {
                            ExecuteOneCode(strActionAfterStopping);
                        }
                        bInterrupted = true;
                        break;
                    }
                    ExecuteOneCode(strAction);
                }
                lock (m_pRequestLock)
                {
                    // After an interrupted run, or while a newer request is pending, m_bIsParsing
                    // stays true so channel states keep being handled.
                    if (!bInterrupted && nRequest == m_nRequestCount)
                    {
                        m_bIsParsing = false;
                    }
                }
            }
        }

		//执行拓展指令（G65函数宏子程序使用）
		private void DoActions(string[] strActions)
		{   //当按下停止键或者暂停键的时候，退出执行过程
			int i;
			int j;
			// Same stop and pause handling as the worker loop; m_bIsParsing is cleared only when
			// every command ran.
			for (int ich = 0; ich < strActions.Length; ich++)
			{
				if (m_bIsPausing == true)
				{   //暂停
					if (m_actionStopMoveGivenDis != null)
					{
						m_actionStopMoveGivenDis();
					}
					for (j = 0; j < m_strCodesAfterPausing.Length; j++)
					{
						ExecuteOneCode(m_strCodesAfterPausing[j]);
					}
					return;
				}
				if (m_bIsStopping == true)//按下了停止按钮
				{
					if (m_actionStopMoveGivenDis != null)
					{
						m_actionStopMoveGivenDis();
					}
					for (i = 0; i < m_strCodesAfterStopping.Length; i++)
					{
						ExecuteOneCode(m_strCodesAfterStopping[i]);
					}
					return;
				}
				ExecuteOneCode(strActions[ich]);
			}
			m_bIsParsing = false;
		}
		private void DoSubActions(string[] strActions)
		{   //当按下停止键或者暂停键的时候，退出执行过程
			// Runs a G65 body: leaves quietly on pause or stop and lets the enclosing loop run the
			// after-pause or after-stop commands.
			for (int index = 0; index < strActions.Length; index++)
			{
				if (m_bIsPausing == true)
				{
					break;
				}
				if (m_bIsStopping == true)
				{
					break;
				}
				ExecuteOneCode(strActions[index]);
			}
		}

		/// <summary>
		/// 1.连续穿孔-->"Delay(100):OpenPort(5.1):#delay = 50:Delay(100):Delay(#delay):ClosePort(5.1):WaitPort(4.7,1):#delay = #delay + 50:Delay(100)"
		/// 2.分段穿孔-->"G32 X0 M08 F800:G04 R0.2:#delay=200:Delay(#delay):Delay(100):OpenPort(5.1):#delay = 50:Delay(#delay):ClosePort(5.1):WaitPort(4.7,1):#delay = #delay + 50:#kkk = 0:#kkk = #kkk + 1:#delay = 50:Delay(#delay):OpenPort(5.1):Delay(#delay):ClosePort(5.1):Delay(#delay):#kkk = #kkk + 1:#delay = 50:Delay(#delay):OpenPort(5.1):Delay(#delay):ClosePort(5.1):Delay(100):#delay = #delay + 50:Delay(#delay):"
		/// </summary>
		/// <param name="_strAction"></param>
		private void ExecuteOneCode(string _strAction)
		{
			// Null and empty entries, such as the trailing null slots InitializeCodes leaves, are
			// skipped.
			if ((_strAction == null) || (_strAction == "")) return;
			// Spaces and tabs are removed first, so "#delay = 50" equals "#delay=50"; the prefix
			// tests below rely on this.
			_strAction = _strAction.Replace(" ", "");//转换交给了编辑器完成
			_strAction = _strAction.Replace("\t", "");//转换交给了编辑器完成
			if (_strAction == "") return;

			if (MCRuntime.Instance.DataManager == null) return;
			string[] actionParams;
			// Each branch cuts its keyword by length and trims '=', '(' and ')', so "Delay(100)"
			// and "Delay=100" both give "100".
			if (_strAction.StartsWith("Delay")) //延时
			{
				string strDelay = _strAction.Substring(5).Trim('=', '(', ')');
				string strNamedParamValue = GetNamedParameterValueString(strDelay);
				if (strNamedParamValue != null) strDelay = strNamedParamValue;
				int nDelay = Int32.Parse(strDelay);
				int startTime = (int)NativeMethods.GetTickCount();
				// Polls every 10 ms, so the delay may end up to about 10 ms late, or early once a
				// stop or pause flag is set.
				while ((int)NativeMethods.GetTickCount() - startTime < nDelay)
				{
					if (m_bIsStopping || m_bIsPausing) break;
					NativeMethods.Sleep(10);
				}
			}
			else if (_strAction.StartsWith("OpenPort")) //打开端口
			{
				// The identifier may be a #name, a number or a name, as resolved by GetBitPort; an
				// unknown port is ignored.
				string strPortIdentifier = _strAction.Substring(8).Trim('=', '(', ')');
				IMCBitPort pOpenPort = GetBitPort(strPortIdentifier);
				if (pOpenPort != null) pOpenPort.Value = true;
			}
			else if (_strAction.StartsWith("ClosePort")) //关闭端口
			{
				string strPortIdentifier = _strAction.Substring(9).Trim('=', '(', ')');
				IMCBitPort pClosePort = GetBitPort(strPortIdentifier);
				if (pClosePort != null) pClosePort.Value = false;
			}
			else if (_strAction.StartsWith("WaitPort")) //等待端口状态
			{
				string strTemp = _strAction.Substring(8).Trim('=', '(', ')');
				actionParams = strTemp.Split(',');
                // Takes "port,state" or "port,state,timeout"; other counts do nothing. State "0"
                // waits for false, anything else for true, e.g. WaitPort(4.7,1) waits until port
                // 4.7 reads true.
                if (actionParams.Length == 2 || actionParams.Length == 3) {
                    string strPortName = actionParams[0];
                    bool bTemp = (actionParams[1] != "0");
                    int nDelay = 86400000;//最大时间一天-毫秒
                    if (actionParams.Length == 3) {
                        strTemp = actionParams[2];
                        //为变量取别名
                        string strParaValue = GetNamedParameterValueString(strTemp);
                        if (strParaValue != null) strTemp = strParaValue;
                        nDelay = Int32.Parse(strTemp);
                    }
                    IMCBitPort pBitPort = GetBitPort(strPortName);// COCIPort
                    if (pBitPort != null) {
                        uint startTime = NativeMethods.GetTickCount();
                        // A port that already matches causes no wait.
                        if (pBitPort.Value != bTemp) {
                            while (NativeMethods.GetTickCount() - startTime < nDelay) {
                                if (m_bIsStopping || m_bIsPausing) break;
                                Thread.Sleep(10);//开发板速度比较慢，给多点时间
                                if (pBitPort.Value == bTemp) {
                                    break;
                                }
                            }
                        }
                    }
                }
			}
			else if (_strAction.StartsWith("MoveGivenDis")) //移动指定距离
			{
				string strTemp = _strAction.Substring(12).Trim('(', ')', ',');
				actionParams = strTemp.Split(',');
				if (actionParams.Length == 2)
				{
					string strDistance = actionParams[0];
					string strParaValue = GetNamedParameterValueString(strDistance);
					if (strParaValue != null) strDistance = strParaValue;

					double dDistance = Double.Parse(strDistance);

					string strVelocity = actionParams[1];
					strParaValue = GetNamedParameterValueString(strVelocity);
					if (strParaValue != null) strVelocity = strParaValue;

					double dVelocity = Double.Parse(strVelocity);
					//保证速度为正
					dVelocity = Math.Abs(dDistance / dVelocity * 1000);
					if (m_actionMoveGivenDis != null)
					{
						m_actionMoveGivenDis(dDistance, dVelocity);
					}
					// Blocks until the move finishes (Continue), the channel pauses or stops, or a
					// new run is requested.
					m_pContinuingResetEvent.WaitOne();
				}
			}
			else if (_strAction.StartsWith("#")) //变量赋值-算式运算-作为符号
			{//#delay = 60
				// Forms are #target=value and #target=(a)op(b); the operands need parentheses to
				// be split from the operator.
				actionParams = _strAction.Substring(1).Split('=');
				if (actionParams.Length == 2)
				{
					IParameterNode pParameter = MCRuntime.Instance.DataManager.GetParaemterNode(actionParams[0].Trim('#'));
					if (pParameter != null)
					{
						// E.g. "(#delay)+(50)" is trimmed to "#delay)+(50" and split into
						// ["#delay","+","50"]; a plain "50" stays one item.
						actionParams = actionParams[1].Trim('(', ')').Split(new char[] { '(', ')' }, StringSplitOptions.RemoveEmptyEntries);
						// One item copies a value, three items compute one; an even count assigns
						// nothing.
						if (actionParams.Length % 2 != 0)
						{
							string strFrontValue = actionParams[0].Trim(' ');
							string strParaValue = GetNamedParameterValueString(strFrontValue);
							if (strParaValue != null) strFrontValue = strParaValue;
							object objectValue = strFrontValue;
							if (actionParams.Length == 3)
							{
								string strRearValue = actionParams[2].Trim(' ');
								strParaValue = GetNamedParameterValueString(strRearValue);
								if (strParaValue != null) strRearValue = strParaValue;
								// Decimal arithmetic: with #delay at 50, (#delay)+(50) gives 100;
								// an unknown operator returns without assigning.
								decimal decFrontValue = Decimal.Parse(strFrontValue);
								decimal decRearValue = Decimal.Parse(strRearValue);
								string strSymbol = actionParams[1];
								switch (strSymbol)
								{
									case "+":
									{
										objectValue = decFrontValue + decRearValue;
										break;
									}
									case "-":
									{
										objectValue = decFrontValue - decRearValue;
										break;
									}
									case "*":
									{
										objectValue = decFrontValue * decRearValue;
										break;
									}
									case "/":
									{
										objectValue = decFrontValue / decRearValue;
										break;
									}
									default:
									{
										return;
									}
								}
							}
							// The result is converted to the type the parameter already holds.
							object objValue = Convert.ChangeType(objectValue, pParameter.Value.GetType());
							pParameter.Value = objValue;
						}
					}
				}
			}
			else if (_strAction.StartsWith("G65")) //数控系统宏程序 
			{   //CM1000函数宏被替换成次循环过程
				//{delay = (#frequency);pulseOpen = (#openTime);pulseClose = (#closeTime);}H=(#times);
				actionParams = _strAction.Split('{', '}');
				if (actionParams.Length == 3)
				{
					string[] strCodes = actionParams[1].Split(';', '\n', '\r');
					string strTimes = actionParams[2].Split('=')[1].Trim('(', ')', ';');
					string strParaValue = GetNamedParameterValueString(strTimes);
					if (strParaValue != null) strTimes = strParaValue;
					int nTimes = Int32.Parse(strTimes);
					// Zero or negative counts run nothing.
					if (0 < nTimes)
					{
						for (int ich = nTimes; ich > 0; ich--)
						{
							DoSubActions(strCodes);
						}
					}
				}
			}
		}
		AbstractBitPortManager m_BitPortMangr;
		//文本表达式的输入输出口标识符
		//_strPortIdentifier == 数字   --直接通过编号找对应的输入输出口对象
		//_strPortIdentifier == 数字.数字    --直接通过编号找对应的输入输出口对象
		//_strPortIdentifier == 名称  --先通过名称找对应的输入输出口对象，找不到则按数字方式再找同名的输入输出口对象
		//_strPortIdentifier == GroupName.BitName	--通过组名和位名找对应的输入输出口对象
		private AbstractBitPortManager GetBitPortMangr()
		{
			// Port manager looked up once and cached.
			if (m_BitPortMangr == null)
				m_BitPortMangr = MCRuntime.Instance.GetComponent<AbstractBitPortManager>("/Kernel0/BitPortManager0");
			return m_BitPortMangr;
		}
		private IMCBitPort GetBitPort(string _strPortIdentifier)
		{
			// After #name substitution, a whole number is looked up by number; anything else, such
			// as "5.1" or "MotionReady", is looked up by string.
			string strNamedParamValue = GetNamedParameterValueString(_strPortIdentifier);
			if (strNamedParamValue != null) _strPortIdentifier = strNamedParamValue;
			int n;
			if (int.TryParse(_strPortIdentifier, out n))
			{//_strPortIdentifier == 数字   --直接通过编号找对应的输入输出口对象
				if (m_BitPortMangr == null) m_BitPortMangr = MCRuntime.Instance.GetComponent<AbstractBitPortManager>("/Kernel0/BitPortManager0");
				return m_BitPortMangr.GetBitPort(n);
			}
			else
			{//通过IdentifierName找对应的输入输出口对象
				if (m_BitPortMangr == null) m_BitPortMangr = MCRuntime.Instance.GetComponent<AbstractBitPortManager>("/Kernel0/BitPortManager0");
				return m_BitPortMangr.GetBitPort(_strPortIdentifier);
			}
		}

		//为无刀补G代码中的变量、命名参数的值作替换（如果值不是完全匹配数字，则单行改造代码就会无法正常执行运行了）
		private static string GetNamedParameterValueString(string strParamName_)
		{
			// Returns null when the text lacks a leading '#', no data manager exists or the name
			// is unknown; callers then keep their own text.
			if (strParamName_.StartsWith("#") == false)
			{
				return null;
			}

			string strName = strParamName_.Substring(1);
			MCDataManager pDataMgr = MCRuntime.Instance != null && MCRuntime.Instance.DataManager != null ? MCRuntime.Instance.DataManager : null;
			if (pDataMgr == null) return null;
			IParameterNode parameter = pDataMgr.GetParaemterNode(strName);
			if (parameter == null)
			{
				return null;
			}

			return parameter.Value.ToString();
		}
		/// <summary>
		/// 调用者可以确保资源被释放
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing)
		{
			// Detaches from channel 0 so no further state change reaches this parser, then drops
			// the script.
			if (disposing)
			{
				// 清理托管资源，如果直接或间接保留了托管资源的引用。
				MCRuntime.Instance.CurrentKernel.Channels[0].StateChanged -= Channel0Changed;
				DeleteParser();
			}
		}
		/// <summary>
		/// IDisposable.Dispose调用 时的工作---这是最后的机会清理自己的资源。
		/// 绝对不能让任何托管资源对象被破坏。
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
