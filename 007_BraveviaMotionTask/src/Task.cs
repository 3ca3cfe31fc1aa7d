/*
 * Wraps an interpolation engine as a motion task: it builds and configures the engine, then
 * follows the commands the engine emits to keep a resumable file position, a broken ratio and a
 * file signature. Build resolves the public data file, Initialize creates the engine data and
 * exposes those three values as dynamic parameters, and Configure creates the engine from that
 * data, so the three calls must run in that order. Process updates the shared position state from
 * each command before passing it to the base class. Loading a file checks its signature against
 * the stored one to decide whether the saved position survives.
 */
namespace Bravevia.Motion.Task
{
    using System;
    using System.Linq;
    using System.Threading;
    using InterpolatorEngine;
    using Bravevia.MotionControl.Core;
    using Bravevia.Utility;
    using System.IO;

    public partial class Task : AbstractTask, IDisposable
    {

        public Task() : this(string.Empty) {

        }

        public Task(string name)
        {
            this.Name = name;
        }

        /// <summary>
        /// Resolves the public data path before the base build runs; any exception becomes a build
        /// error prefixed by Information() and the method returns false instead of throwing.
        /// </summary>
        public override bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                string fileName = addInType.Element.GetAttribute("PublicDatFileName");
                // The PublicDatFileName attribute wins when it is set and not blank; otherwise the
                // file name from the settings is searched for.
                this.PublicPath = MCRuntime.Instance.SearchFile(addInType, string.IsNullOrWhiteSpace(fileName) ? Bravevia.Motion.Task.Properties.Settings.Default.PublicDatFileName : fileName);
                return base.Build(addInType, ref buildError);
            }
            catch(Exception ex)
            {
                buildError = this.Information() + ex.Message;
            }
            return false;
        }
             
        public override object Engine
        {
            get { return this.InterpEngine; }
        }

        public EngineData EngineData
        {
            get;
            protected set;
        }

        public InterpEngine InterpEngine
        {
            get;
            protected set;
        }

        /// <summary>
        /// Each read copies the engine's current code file wrapper into taskFile, so callers always
        /// see the wrapper the engine holds now.
        /// </summary>
        public override ITaskFile CodeFileInformation
        {
            get
            {
                if (taskFile.codeFile != InterpEngine.CodeFileWarp)
                {
                    taskFile.codeFile = InterpEngine.CodeFileWarp;
                }

                return taskFile;
            }
        }

        public override bool IsIdle
        { 
            get { return InterpEngine.IsIdle(); } 
        }

        public override ITaskOperational TaskOperational
        {
            get { return this.EngineData; }
        }

        /// <summary>
        /// EngineData is created here and Configure passes it to the engine constructor, so
        /// Configure relies on Initialize having run first.
        /// </summary>
        public override void Initialize()
        {
            this.InitMessage();
            this.EngineData = new EngineData(this.Owner, this.Name);
            this.EngineData.Initialize();

            // The getter and setter lambdas give the data manager live, atomic access to
            // BrokenRatio, FilePosition and FPSignature under this task's name.
            ParameterCategoryNode node = MCRuntime.Instance.DataManager.Dynamic.Create(Name);
            node.CreateParamterNode<double>("BrokenRatio", () => { return this.BrokenRatio; }, (p) => { this.BrokenRatio = p; });
            node.CreateParamterNode<long>("FilePosition", () => { return this.FilePosition; }, (p) => { this.FilePosition = p; });
            node.CreateParamterNode<long>("FPSignature", () => { return this.FPSignature; }, (p) => { this.FPSignature = p; });

            taskFile.Name = this.Name;
            taskFile.Initialize();
            base.Initialize();
        }

        public override void Configure()
        {
            // The command delegate is kept in a field, so it stays referenced for as long as the
            // task lives.
            this.cmd = InterpBuildCommand;
            
            this.InterpEngine = new InterpEngine(this.EngineData);            
            this.InterpEngine.CreateEngine(this.cmd, null, TaskType.Machining);

            // A blank public path leaves the engine without a public configuration.
            if (!string.IsNullOrWhiteSpace(this.PublicPath))
            {
                this.InterpEngine.ConfigPublic(this.PublicPath);
            }                        

            base.Configure();
        }

        /// <summary>
        /// Each command may update the position state, and every command, handled or not, still
        /// goes on to the base Process.
        /// </summary>
        public override unsafe bool Process(IntPtr commandPtr)
        {
            CommandHeader* header = (CommandHeader*)commandPtr.ToPointer();

            switch (header->CommandType)
            {
                case CommandType.Message:
                    this.ProcessMessage(commandPtr);
                    break;
                case CommandType.RawInt:
                    {
                        CommandRawInt* rawInt = (CommandRawInt*)header;
                        // Only values whose upper 16 bits equal 12 are read as a ratio; for
                        // example, Val 0x000C1388 gives a low half of 5000 and a ratio of 0.5.
                        if (12L == ((rawInt->Val & 0xFFFF0000L) >> 16))
                        {
                            short ratio = (short)(rawInt->Val & 0xFFFF);
                            // The low half is read as a signed short, so values of 0x8000 and
                            // above are negative and leave BrokenRatio unchanged.
                            if (ratio >= 0)
                            {
                                this.BrokenRatio = ratio / 10000d;
                            }
                        }

                        break;
                    }
                case CommandType.FilePositionNce:
                    {
                        CommandFilePositionNce* positionNce = (CommandFilePositionNce*)header;
                        this.FilePosition = positionNce->EntityID;
                        // The entity ID fills the upper 32 bits and the index offset the lower
                        // ones; for example, entity 3 with offset 0x10 gives 0x0000000300000010. A
                        // new position also clears the broken ratio.
                        this.FilePosition = this.FilePosition << 32 | positionNce->IndexOff;
                        this.CodePosition = this.FilePosition;
                        this.BrokenRatio = 0;
                        break;
                    }
                case CommandType.FilePositionG:
                    {
                        CommandFilePositionG* positionG = (CommandFilePositionG*)header;
                        // A G-code position moves only CodePosition, so FilePosition and
                        // BrokenRatio keep their values.
                        this.CodePosition = (long)positionG->FilePosition;
                        break;
                    }
                case CommandType.End:
                    // A machining run that reached its end normally makes one more piece.
                    if (this.CurrentMotion is ITaskReal && ((CommandEnd*)header)->EndType == EndType.NormalEnd)
                    {
                        this.IncreaseWorkCount();
                    }
                    break;
            }

            return base.Process(commandPtr);
        }

        /// <summary>
        /// Messages are filtered and parsed here, but placeholder replacement and logging run later
        /// through BeginCall on the application.
        /// </summary>
        public override unsafe void ProcessMessage(IntPtr commandMessagePtr)
        {
            CommandMessage* commandMessage = (CommandMessage*)commandMessagePtr.ToPointer();
            string logStr = commandMessage->GetMessageAnsi();

            /// 检查特殊的通知消息
            if (logStr.Length >= 7 && logStr.Substring(0,6) == "${ext:" && logStr.Substring(logStr.Length - 1,1) == "}")
            {
                // A message such as "${ext:x}", at least seven characters long, is dropped without
                // being logged.
                return;
            }

            /// 解析系统资源字符串
            logStr = StringParser.Parse(logStr);

            /// 检查特殊的输出消息 例如 {#RETURN:%.3f}，需要调用InterpreterEngine接口获取预定义宏变量进行字符串格式化
            System.Action action = new System.Action(() =>
            {
                int valQueryFrame = -1;         /// 变量查询左侧标识
                int valQueryFrameRight = -1;    /// 变量查询右侧标识

                /// 查询 {#
                while ((valQueryFrame = logStr.IndexOf("{#")) != -1)
                {
                    if ((valQueryFrameRight = logStr.IndexOf("}", valQueryFrame)) == -1)
                    {
                        break;
                    }

                    string substr = logStr.Substring(valQueryFrame, valQueryFrameRight - valQueryFrame + 1);
                    // For "{#RETURN:F2}", name becomes "RETURN" and format "F2"; without a colon,
                    // format stays null.
                    string name = substr.Substring(2, substr.Length - 3);
                    int typeIndex = name.IndexOf(":");
                    string format = null;

                    if (typeIndex >= 0)
                    {
                        format = name.Substring(typeIndex + 1);
                        name = name.Substring(0, typeIndex);
                    }

                    double value = double.NaN;

                    // value starts as NaN, so if the engine leaves it unchanged the placeholder
                    // counts as unresolved.
                    this.InterpEngine.InterpEngineDataWarp.GetNamedParam(name, ref value);

                    if (double.IsNaN(value))
                    {
                        // Replace swaps every identical placeholder at once; an unresolved one
                        // becomes "(RETURN)", and a resolved 1.5 with format F2 becomes "1.50".
                        logStr = logStr.Replace(substr, "(" + name + ")");
                    }
                    else
                    {
                        logStr = logStr.Replace(substr, value.ToString(format));
                    }
                }

                this.Message(logStr);
            });
            MCRuntime.Instance.Application.BeginCall(action, null);
        }

        /// <summary>
        /// Loading needs an idle engine, and any file already loaded is unloaded first.
        /// </summary>
        protected override bool OnLoadFile(string fileNamePath)
        {
            this.VerifyIdle();
            if (this.CodeFileInformation.IsLoad)
            {
                this.UnloadFile();
            }

            bool hr = this.InterpEngine.LoadFile(fileNamePath);

            if (hr)
            {
                // The signature is checked only after the engine load succeeds, so a failed load
                // leaves the saved position untouched.
                this.CheckFPSignature();

                FileInfo mfile = new FileInfo(fileNamePath);

                Log.ShowEvent("p.message.loadFile", LogLevel.Information, string.Format(Bravevia.Motion.Task.Properties.Resources.Log_LoadFile, mfile.Name + "(" + mfile.Length + "bytes)"));
            }

            return hr;
        }

        /// <summary>
        /// Decides whether a saved resume position still fits the loaded file; the file name is
        /// compared by its last four characters, ignoring case.
        /// </summary>
        protected virtual void CheckFPSignature()
        {
            String FileName = this.taskFile.FileName;
            if (FileName.Substring(FileName.Length - 4).ToLower() != ".nce")
            {
                // 仅支持NC代码生成模式
                this.BrokenRatio = 0;
                this.FilePosition = 0;
                this.CodePosition = 0;
                // Files without the .nce extension lose every saved value, including the
                // signature.
                this.FPSignature = 0;

                return;
            }

            int signature = 0;
            using (FileStream fs = new FileStream(this.taskFile.FileName, FileMode.Open, FileAccess.Read))
            {
                // The signature is the 32-bit integer stored at byte offset 38 of the file.
                fs.Seek(38, SeekOrigin.Begin);
                using (BinaryReader bReader = new BinaryReader(fs))
                {
                    signature = bReader.ReadInt32();
                }
            }

            // A zero signature, or one that differs from the stored value, resets the ratio and
            // both positions; a match keeps them so the run can resume where it left off.
            if (signature == 0 || signature != this.FPSignature)
            {
                this.BrokenRatio = 0;
                this.FilePosition = 0;
                this.CodePosition = 0;
            }

            // The file's signature is stored even after a reset, so loading the same file again
            // keeps any position recorded from then on.
            this.FPSignature = signature;
        }

        /// <summary>
        /// Unloading also requires an idle engine.
        /// </summary>
        protected override void OnUnloadFile()
        {
            this.VerifyIdle();

            this.InterpEngine.ULoadFile();
        }

        public override void SetMachining()
        {
            this.InterpEngine.SetMachineType();
        }

        public override void SetSimulation()
        {
            this.InterpEngine.SetSimulatingType();
        }

        public override void SetTracking()
        {
            this.InterpEngine.SetTaskType(TaskType.Tracking);
        }

        public override void UpdateSynInformation(uint synResultSynNo)
        {
            this.InterpEngine.UpdateSynInformation(synResultSynNo);
        }

        public override bool Start()
        {
            return this.InterpEngine.Start();
        }

        public override bool Start(string code)
        {
            return this.InterpEngine.Start(code);
        }

        public override bool Stop()
        {
            return this.InterpEngine.Stop();
        }         

        #region Task Interpolate Task actions

        public override void ClearSelection(long from, long to)
        {
            InterpEngine.ClearSelection(from, to);
        }

        public override void ClearAllSelection()
        {
            InterpEngine.ClearAllSelection();
        }

        public override void AddSelection(long from, long to)
        {
            InterpEngine.AddSelection(from, to);
        }

        public override void InsertCodeParse(string befor, string after)
        {
            InterpEngine.InsertCodeParse(befor, after);
        }

        #endregion       

        #region Task Properties

        /// <summary>
        /// The UI line is recalculated only when CodePosition has changed since the last read;
        /// otherwise the cached line is returned.
        /// </summary>
        public override int CurrentLine
        {
            get
            {
                if (taskFile == null)
                {
                    return 0;
                }
                
                if (this.lastPosition != this.CodePosition)
                {
                    this.currentLine = (int)taskFile.FilePositionTaskToUi(this.CodePosition);
                    this.lastPosition = this.CodePosition;
                }

                return this.currentLine;         
            }
        }

        public double BrokenRatio
        {
            // CompareExchange with default on both sides never changes the field, so it serves as
            // an atomic read of the value.
            get { return Interlocked.CompareExchange(ref this.brokenRatio, default(double), default(double)); }
            set { Interlocked.Exchange(ref this.brokenRatio, value); }
        }

        public long FilePosition
        {
            get { return Interlocked.CompareExchange(ref this.filePosition, default(long), default(long)); }
            set { Interlocked.Exchange(ref this.filePosition, value); }
        }

        public long FPSignature
        {
            get { return Interlocked.CompareExchange(ref this.fpSignature, default(long), default(long)); }
            set { Interlocked.Exchange(ref this.fpSignature, value); }
        }

        /// <summary>
        /// -1 marks a ratio and position not yet set by a command, a signature check or the dynamic
        /// parameter setter.
        /// </summary>
        private double brokenRatio = -1;

        private long filePosition = -1;

        private long fpSignature = 0;

        /// <summary>
        /// The relay receives a delegate to Message, so engine text is logged by this task; Dispose
        /// clears the hook again.
        /// </summary>
        protected virtual void InitMessage()
        {
            ShowMessageDelegate showMessage = new ShowMessageDelegate(Message);
            InterpMessageRelay.SetMessageHook(showMessage);
        }

        /// <summary>
        /// Splits the text on '|'; field 1 picks the log name and level, and the text comes from
        /// field 2, or from field 4 when there are more than three fields.
        /// </summary>
        protected virtual void Message(string message)
        {
            try
            {
                LogItem logItem = new LogItem();
                string[] stringInfo = message.Split('|');
                string LogName;
                string LogString;
                LogLevel LogLevel = LogLevel.Information;

                // For example, "x|E|disk full" has three fields, so "E" falls into the default
                // name branch and gives "m.kernel", the level is Error, and the logged text is
                // "disk full".
                if (stringInfo.Length > 1)
                {
                    int nMessageInfo = 2;
                    if (stringInfo.Length > 3)
                    {
                        nMessageInfo = 4;
                    }

                    LogString = stringInfo[nMessageInfo];

                    switch (stringInfo[1])
                    {
                        case "S":
                            LogName = "s.kernel";
                            break;
                        case "D":
                            LogName = "p.message.dynamic";
                            break;
                        default:
                            LogName = "p.kernel";
                            if (stringInfo.Length > 2)
                            {
                                LogName = "m.kernel";
                            }

                            break;
                    }

                    switch (stringInfo[1])
                    {
                        case "D":
                            LogLevel = LogLevel.Information;
                            break;
                        case "E":
                            LogLevel = LogLevel.Error;
                            break;
                        case "F":
                            LogLevel = LogLevel.Error;
                            break;
                        case "M":
                            LogLevel = LogLevel.Information;
                            break;
                        case "S":
                            LogLevel = LogLevel.Information;
                            break;
                        case "W":
                            LogLevel = LogLevel.Warning;
                            break;
                        default:
                            LogLevel = LogLevel.Information;
                            break;
                    }
                }
                else
                {
                    // Text without a '|' is logged whole under "p.kernel" at the Information
                    // level.
                    LogName = "p.kernel";
                    LogLevel = LogLevel.Information;
                    LogString = message;
                }

                if (message != string.Empty)
                {
                    int val = 0;
                    // Text that parses as an integer is not logged; empty messages are skipped as
                    // well.
                    if (!int.TryParse(LogString, out val))
                    {
                        Log.ShowEvent(LogName, LogLevel, LogString);
                    }
                }
            }
            catch (Exception)
            {
                // Any exception while parsing or logging ends in one generic warning instead of
                // the original text.
                Log.ShowEvent("p.task.message", LogLevel.Warning, Bravevia.Motion.Task.Properties.Resources.Log_UnknowInfo);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Stop is called only when the engine is not idle. Exit and Dispose then run in
                // every case.
                if (!this.InterpEngine.IsIdle())
                {
                    this.InterpEngine.Stop();
                }

                this.InterpEngine.Exit();
                this.InterpEngine.Dispose();
                this.EngineData.Dispose();
                // Clearing the static hook stops the relay from calling Message on this disposed
                // task.
                InterpMessageRelay.SetMessageHook(null);

                GC.SuppressFinalize(this);
            }

            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// lastPosition and currentLine both start at 0, so CurrentLine computes a line on first
        /// read only if CodePosition is then non-zero.
        /// </summary>
        private TaskFile taskFile = new TaskFile();
        private long lastPosition = 0;
        private int currentLine = 0;
        private BuildCmd cmd;
    }
}
