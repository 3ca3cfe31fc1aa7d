/*
 * Holds two punch script parsers, one for continuous and one for segmented punching, built from
 * attributes of a component XML element. InitializeCodes splits script text into command arrays,
 * and both parsers get the same after-pause and after-stop arrays. DoZConPer and DoZSegPer can
 * replace a parser's script and then start it. Continue releases whichever parser waits on a Z
 * move. Build must run before the other methods.
 */
namespace NcEditor
{
	using System;
	using System.Xml;

	public class PunchAction
	{
		private PunchStringParser m_pZConPunchInterp;
		private PunchStringParser m_pZSegPunchInterp;

		private string[] InitializeCodes(string str_)
		{//对取得的配置进行处理,忽略配置文件中配置中无用的字符
			string[] strGcodes = null;
			// Quoted text stays one command; unquoted text is split on ';', CR and LF. E.g.
			// "A;B'C;D'E" gives A, B, "C;D", E in 3+2+1 = 6 slots, the last two null, which the
			// parser skips.
			string[] splticodes = str_.Split('\'');
			strGcodes = new string[splticodes.Length];
			int index = 0;
			for (int i = 0; i < splticodes.Length; i++)
			{
				string tempcodes = splticodes[i];
				if ((i % 2) == 0)
				{
					string[] tempSpliti = tempcodes.Split(';', '\n', '\r');
					Array.Resize<string>(ref strGcodes, tempSpliti.Length + strGcodes.Length);
					for (int j = 0; j < tempSpliti.Length; j++)
					{
						strGcodes[index] = tempSpliti[j];
						index++;
					}
				}
				else
				{
					strGcodes[index] = tempcodes;
					index++;
				}
			}
			return strGcodes;
		}
		/// <summary>
		/// 初始化
		/// </summary>
		/// <param name="xmlElement_"></param>
		public void Build(XmlElement xmlElement_)
		{
			string[] strCodesAfterStop;
			string[] strCodesAfterPausing;
			string[] strZPerforateActionscon;
			string[] strZPerforateActionsseg;
			// A missing attribute reads as an empty string, giving a script with no real commands.
			string strZPerActionCon = xmlElement_.GetAttribute("ZConPerAction");//连续穿孔文本
			string strZPerActionSeg = xmlElement_.GetAttribute("ZSegPerAction");
			string strAfterPauseActions = xmlElement_.GetAttribute("AfterPauseAction");
			string strAfterStopActions = xmlElement_.GetAttribute("AfterStopAction");

			strZPerforateActionscon = InitializeCodes(strZPerActionCon);
			strZPerforateActionsseg = InitializeCodes(strZPerActionSeg);
			strCodesAfterPausing = InitializeCodes(strAfterPauseActions);
			strCodesAfterStop = InitializeCodes(strAfterStopActions);

			// Each parser starts its own worker thread and subscribes to channel 0.
			m_pZConPunchInterp = new PunchStringParser(strZPerforateActionscon, strCodesAfterPausing, strCodesAfterStop);
			m_pZSegPunchInterp = new PunchStringParser(strZPerforateActionsseg, strCodesAfterPausing, strCodesAfterStop);
		}
		public void SetZMotionAction(Action<double, double> MoveGivenDisAction_, Action StopMoveGivenDis_)
		{
			m_pZConPunchInterp.m_actionMoveGivenDis = MoveGivenDisAction_;
			m_pZSegPunchInterp.m_actionMoveGivenDis = MoveGivenDisAction_;
			m_pZConPunchInterp.m_actionStopMoveGivenDis = StopMoveGivenDis_;
			m_pZSegPunchInterp.m_actionStopMoveGivenDis = StopMoveGivenDis_;

		}
		public void SetAfterPauseActions(string strAfterPauseActions_)
		{
			// An empty string keeps the previous commands.
			if (strAfterPauseActions_.Length > 0)
			{
				string[] strCodesAfterPausing = InitializeCodes(strAfterPauseActions_);
				m_pZConPunchInterp.SetAfterPauseActions(strCodesAfterPausing);
				m_pZSegPunchInterp.SetAfterPauseActions(strCodesAfterPausing);
			}
		}
		public void SetAfterStopActions(string strAfterStopActions_)
		{
			if (strAfterStopActions_.Length > 0)
			{
				string[] strCodesAfterStop = InitializeCodes(strAfterStopActions_);
				m_pZConPunchInterp.SetAfterStopActions(strCodesAfterStop);
				m_pZSegPunchInterp.SetAfterStopActions(strCodesAfterStop);
			}
		}
		public void DoZConPer(string strActions_)
		{
			// An empty string reruns the previous script.
			if (strActions_.Length > 0)
			{
				string[] actions = InitializeCodes(strActions_);
				m_pZConPunchInterp.SetCodes(actions);
			}
			m_pZConPunchInterp.AnalyzeAndExecute();
		}
		public void DoZSegPer(string strActions_)
		{
			if (strActions_.Length > 0)
			{
				string[] actions = InitializeCodes(strActions_);
				m_pZSegPunchInterp.SetCodes(actions);
			}
			m_pZSegPunchInterp.AnalyzeAndExecute();
		}
		public void Continue()
		{
			// A parser not waiting keeps the signal until its next wait or until its next run
			// resets it.
			m_pZSegPunchInterp.Continue();
			m_pZConPunchInterp.Continue();
		}
	}
}
