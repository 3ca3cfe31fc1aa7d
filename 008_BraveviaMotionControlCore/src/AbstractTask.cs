namespace Bravevia.MotionControl.Core
{
	using System;
	using System.IO;
	using System.Threading;
	using Bravevia.Utility;
	using Bravevia.MotionControl.Core.Properties;

	/// <summary>
	/// Base for a channel's task: it keeps per-axis end points, job counters and the loaded code
	/// file, and publishes them as display parameters.
	/// </summary>
	public abstract class AbstractTask : MCAbstractComponent<Channel>, ITask
	{
		#region 字段

		/// <summary>
		/// One entry per channel axis, indexed like Owner.Axes. It is allocated in Initialize, so
		/// Initialize must run before Configure or any end-point access.
		/// </summary>
		protected double[] endPoints;

		private string publicPath;

		private double oncedistance;

		private long _codePosition;

		protected ITaskMotion currentMotion;

		#endregion

		#region 抽象方法

		/// <summary>
		/// 添加选择
		/// </summary>
		/// <param name="from"></param>
		/// <param name="to"></param>
		public abstract void AddSelection(long from, long to);

		/// <summary>
		/// 清空选择
		/// </summary>
		public abstract void ClearAllSelection();

		/// <summary>
		/// 清空选择
		/// </summary>
		/// <param name="from"></param>
		/// <param name="to"></param>
		public abstract void ClearSelection(long from, long to);

		/// <summary>
		/// 当前指令行
		/// </summary>
		public abstract int CurrentLine
		{
			get;
		}

		/// <summary>
		/// 任务操作
		/// </summary>
		public abstract ITaskOperational TaskOperational
		{
			get;
		}

		/// <summary>
		/// 是否空闲
		/// </summary>
		public abstract bool IsIdle
		{
			get;
		}

		/// <summary>
		/// 设置加工模式
		/// </summary>
		public abstract void SetMachining();

		/// <summary>
		/// 设置仿真模式
		/// </summary>
		public abstract void SetSimulation();

		/// <summary>
		/// 设置跟随模式
		/// </summary>
		public abstract void SetTracking();

		/// <summary>
		/// 开始执行
		/// </summary>
		/// <returns></returns>
		public abstract bool Start();

		/// <summary>
		/// 开始执行
		/// </summary>
		/// <param name="code"></param>
		/// <returns></returns>
		public abstract bool Start(string code);

		/// <summary>
		/// 停止执行
		/// </summary>
		public abstract bool Stop();

		/// <summary>
		/// IPC消息到达时处理任务信息
		/// </summary>
		/// <param name="commandMessagePtr"></param>
		public abstract void ProcessMessage(IntPtr commandMessagePtr);

		/// <summary>
		/// 正在执行的解释器
		/// </summary>
		public abstract object Engine
		{
			get;
		}

		/// <summary>
		/// 指令代码文件信息
		/// </summary>
		public abstract ITaskFile CodeFileInformation
		{
			get;
		}

		/// <summary>
		/// 当加载文件时
		/// </summary>
		/// <param name="fileNamePath"></param>
		/// <returns></returns>
		protected abstract bool OnLoadFile(string fileNamePath);

		/// <summary>
		/// 当卸载文件时
		/// </summary>
		protected abstract void OnUnloadFile();

		/// <summary>
		/// 插入加工结果
		/// </summary>
		/// <param name="befor"></param>
		/// <param name="after"></param>
		public abstract void InsertCodeParse(string befor, string after);

		/// <summary>
		/// 更新同步信息
		/// </summary>
		public abstract void UpdateSynInformation(UInt32 synResultSynNo);

		/// <summary>
		/// 解释通道上发的指令，派生类处理自己的指令后调用基类
		/// </summary>
		public virtual bool Process(IntPtr commandPtr)
		{
			return true;
		}

		#endregion

		#region 属性

		/// <summary>
		/// 文件名称
		/// </summary>
		public string FileName
		{
			get;
			set;
		}

		/// <summary>
		/// 公共路径
		/// </summary>
		public string PublicPath
		{
			get
			{
				return publicPath;
			}
			set
			{
				publicPath = value;
			}
		}

		/// <summary>
		/// 文件全路径
		/// </summary>
		public string FileFullPath
		{
			get;
			set;
		}

		/// <summary>
		/// 加工次数
		/// </summary>
		public int WorkCount
		{
			get;
			set;
		}

		/// <summary>
		/// 单次距离
		/// </summary>
		public double OnceDistance
		{
			get
			{
				// CompareExchange with equal compare and new values never changes the field. It
				// only gives an atomic read of the double, which other threads write.
				return Interlocked.CompareExchange(ref oncedistance, 0, 0);
			}
			set
			{
				Interlocked.Exchange(ref oncedistance, value);
			}
		}

		/// <summary>
		/// 自增加工次数
		/// </summary>
		protected virtual void IncreaseWorkCount()
		{

			WorkCount++;
		}

		/// <summary>
		/// 当前代码位置
		/// </summary>
		public long CodePosition
		{
			get
			{
				// An atomic 64-bit read, so a reader never sees a half-written position.
				return Interlocked.CompareExchange(ref _codePosition, 0, 0);
			}
			set
			{
				Interlocked.Exchange(ref _codePosition, value);
			}
		}

		/// <summary>
		/// 同步环境
		/// </summary>
		public SynContext SynContext
		{
			get;
			internal set;
		}

		#endregion

		public override void Initialize()
		{
			// The array length is fixed here. Axes added to the channel later would be out of
			// range for Get/SetCurrentEndPoint.
			endPoints = new double[Owner.Axes.Length];

			#region 带入图数显示

			ParameterCategoryNode runingInformation = MCRuntime.Instance.DataManager.Dynamic.Create(Name);
			runingInformation.CreateParamterNode<long>("CodePosition", () =>
			{
				return CodePosition;
			},
			(d) =>
			{
				CodePosition = d;
			});
			runingInformation.CreateRefParamterNode<string>("FileFullPath", () =>
				{
					return FileFullPath;
				},
				(d) =>
				{
					FileFullPath = d;
				});

			#endregion



			#region 运行状态显示

			ParameterCategoryNode taskInformation = MCRuntime.Instance.DataManager.State.Create(Name);
			taskInformation.CreateParamterNode<Int32>("WorkCount", () =>
			{
				return this.WorkCount;
			});
			taskInformation.CreateParamterNode<Int64>("CurrentLine", () =>
			{
				return CurrentLine;
			});
			taskInformation.CreateRefParamterNode<string>("FileName", () =>
			{
				// CodeFileInformation.FileName may be null before a file is loaded; the empty
				// string keeps GetFileName from receiving null.
				return Path.GetFileName(CodeFileInformation.FileName ?? string.Empty);
			});
			taskInformation.CreateRefParamterNode<string>("PublicPath", () =>
			{
				return Path.GetFileName(PublicPath);
			});
			taskInformation.CreateParamterNode<double>("OnceDistance", () =>
				{
					return OnceDistance;
				});

			for (int i = 0; i < Owner.Axes.Length; i++)
			{
				// A per-iteration copy, so each display lambda reads its own axis instead of the
				// final loop value.
				int index = i;
				AbstractAxis axis = Owner.Axes[index];

				taskInformation.CreateParamterNode<double>("CurrentEndPoint" + axis.Description, () =>
				{
					return GetCurrentEndPoint(index);
				});

				taskInformation.CreateParamterNode<double>("CurrentYetDistance" + axis.Description, () =>
				{
					// Remaining travel on this axis. For example, an end point of 100 and a
					// position of 75 show 25.
					return Math.Abs(GetCurrentEndPoint(index) - axis.Position);
				});
			}

			#endregion

			base.Initialize();
		}

		public override void Configure()
		{
			for (int i = 0; i < Owner.Axes.Length; i++)
			{
				// Start with the end points equal to the current positions, so the remaining
				// distance reads 0 until a motion sets a target.
				endPoints[i] = Owner.Axes[i].Position;
			}

			// 创建通道的行环境
			SynContext = new SynContext(this);

			// 当电机状态被更新后应该检查一次同步
			Owner.Owner.MultimediaTimer.Elapsed += (o, e) =>
			{
				// Runs on every timer tick once Configure has run. SynContext is created just
				// above, before the handler can fire.
				SynContext.Step();
			};
		}

		#region 文件

		/// <summary>
		/// 加载文件
		/// </summary>
		/// <param name="fileNamePath"></param>
		/// <returns></returns>
		public bool LoadFile(string fileNamePath)
		{
			// Loading handlers run even when the load then fails. FileLoaded and the path update
			// happen only on success.
			this.OnRaiseFileLoading(fileNamePath);

			if (!OnLoadFile(fileNamePath))
			{
				return false;
			}

			this.OnRaiseFileLoaded(fileNamePath);

			// 文件的全路径
			FileFullPath = fileNamePath;

			return true;
		}

		/// <summary>
		/// 当文件加载后
		/// </summary>
		/// <param name="fileName"></param>
		protected virtual void OnRaiseFileLoaded(string fileName)
		{
			var handle = FileLoaded;
			if (handle != null)
			{
				handle(this, new FileLoadEventAgrs(fileName));
			}
		}

		/// <summary>
		/// 当任务文件加载后
		/// </summary>
		public event EventHandler<FileLoadEventAgrs> FileLoaded;

		/// <summary>
		/// 当文件加载前
		/// </summary>
		/// <param name="fileName"></param>
		protected virtual void OnRaiseFileLoading(string fileName)
		{
			var handle = FileLoading;
			if (handle != null)
			{
				handle(this, new FileLoadEventAgrs(fileName));
			}

		}

		/// <summary>
		/// 当任务文件加载前
		/// </summary>
		public event EventHandler<FileLoadEventAgrs> FileLoading;

		/// <summary>
		/// 卸载文件
		/// </summary>
		public void UnloadFile()
		{
			this.OnRaiseFileUnLoading();

			OnUnloadFile();

			this.OnRaiseFileUnLoaded();

			// Assigned after the unload events, so handlers see the old path.
			FileFullPath = "*|:";
		}

		/// <summary>
		/// 当文件卸载后
		/// </summary>
		protected void OnRaiseFileUnLoaded()
		{
			var handle = FileUnloaded;

			if (handle != null)
			{
				handle(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// 当任务文件卸载后
		/// </summary>
		public event EventHandler<EventArgs> FileUnloaded;

		/// <summary>
		/// 当任务文件卸载前
		/// </summary>
		public event EventHandler<EventArgs> FileUnloading;

		/// <summary>
		/// 当文件卸载前
		/// </summary>
		protected void OnRaiseFileUnLoading()
		{
			var handle = FileUnloading;

			if (handle != null)
			{
				handle(this, EventArgs.Empty);
			}
		}

		#endregion

		#region 同步数据

		/// <summary>
		/// 获取当前轴终点
		/// </summary>
		/// <param name="axis"></param>
		/// <returns></returns>
		public double GetCurrentEndPoint(int axis)
		{
			// Atomic read of one axis end point. The axis index must be within Owner.Axes.Length.
			return Interlocked.CompareExchange(ref endPoints[axis], 0, 0);
		}

		/// <summary>
		/// 设置当前轴终点
		/// </summary>
		/// <param name="axis"></param>
		/// <param name="value"></param>
		public void SetCurrentEndPoint(int axis, double value)
		{
			Interlocked.Exchange(ref endPoints[axis], value);
		}

		#endregion

		#region 校验

		/// <summary>
		/// 确认是在执行任务
		/// </summary>
		public void VerifyBusy()
		{
			if (this.IsIdle)
			{
				throw new Exception(Resources.Exception_TaskStateIsIdleError);
			}
		}

		/// <summary>
		/// 确认文件被加载
		/// </summary>
		public void VerifyFileLoad()
		{
			if (!this.CodeFileInformation.IsLoad)
			{
				throw new Exception(Resources.Log_NotLoadFile);
			}
		}

		/// <summary>
		/// 确认通道空闲
		/// </summary>
		public void VerifyIdle()
		{
			if (!this.IsIdle)
			{
				throw new Exception(Resources.Log_NoIdleNoOperate);
			}
		}

		/// <summary>
		/// 验证回参考点
		/// </summary>
		public void VerifyRefered()
		{
			if (!Owner.IsRefered)
			{
				throw new Exception(Resources.Log_NotBackRefresh);
			}
		}

		#endregion

		#region 通道外包

		/// <summary>
		/// 设置通道空闲
		/// </summary>
		/// <param name="promptType"></param>
		public void SetChannelIdle(PromptType promptType)
		{
			this.Owner.SetState(ChannelState.Idle, promptType, 0);
		}

		/// <summary>
		/// 设置通道空闲
		/// </summary>
		public void SetChannelIdle()
		{
			this.Owner.SetState(ChannelState.Idle, PromptType.None, 0);
		}

		/// <summary>
		/// 设置通道锁住
		/// </summary>
		/// <param name="promptType"></param>
		public void SetChannelLock(PromptType promptType)
		{
			this.Owner.SetState(ChannelState.Lock, promptType, 0);
		}

		/// <summary>
		/// 设置通道锁住
		/// </summary>
		public void SetChannelLock()
		{
			this.Owner.SetState(ChannelState.Lock, PromptType.None, 0);
		}

		#endregion

		#region IO端口

		/// <summary>
		/// 获取IO端口值
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public bool GetBitPort(int index)
		{
			return this.Owner.Owner.BitPortManager.GetBitValue(index);
		}

		/// <summary>
		/// 设置IO端口值
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		public void SetBitPort(int index, bool value)
		{
			this.Owner.Owner.BitPortManager.SetBitValue(index, value);
		}

		#endregion

		#region 正在执行指令状态

		/// <summary>
		/// 当状态发生变化时
		/// </summary>
		public event TaskMotionChangeEventHandler CurrentTaskMotionChanged;

		/// <summary>
		/// 当前任务模式
		/// </summary>
		public virtual ITaskMotion CurrentMotion
		{
			get
			{
				return currentMotion;
			}
			set
			{
				// The change event fires only when the reference actually changes. Assigning the
				// same motion again raises nothing.
				if (currentMotion != value)
				{
					ITaskMotion oldMotion = currentMotion;

					currentMotion = value;

					var handle = CurrentTaskMotionChanged;

					if (handle != null)
					{
						TaskMotionChangeAgrs e = new TaskMotionChangeAgrs();
						e.OldMotion = oldMotion;
						e.NewMotion = value;

						handle(this, e);
					}
				}
			}
		}

		#endregion

		protected override void Dispose(bool dispose)
		{
			// SynContext is null if Configure never ran, so the timer-driven context is stopped
			// only when it exists.
			if (dispose && SynContext != null)
			{
				SynContext.Stop();
			}

			base.Dispose(dispose);
		}
	}
}
