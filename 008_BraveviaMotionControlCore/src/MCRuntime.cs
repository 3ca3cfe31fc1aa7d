/*
 * Assembles the motion-control runtime from the add-in tree under /NcStudio/Runtime. Start builds
 * every part found there and sorts it by type into the data manager, the machine state or the
 * kernel list. It then runs Initialize on all of them, loads stored parameter values, creates the
 * application, configures and initiates the kernels, and configures the data manager last. Run
 * wraps Start and Application.Run, and always ends with Exit, which saves data and disposes only
 * the kernels that finished Configure. The static Instance and GetComponent give other parts
 * path-based access to the kernels, data manager and machine state.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 启动设置：程序的工作目录和其下的插件、用户数据、数据目录
    /// </summary>
    public class StartupSetting
    {
        public StartupSetting(string workingDirectory)
        {
            // The config, User and data folders are all fixed subfolders of the working directory.
            WorkingDirectory = workingDirectory;
            ConfigDirectory = Path.Combine(workingDirectory, "config");
            UserDirectory = Path.Combine(workingDirectory, "User");
            DataDirectory = Path.Combine(workingDirectory, "data");
            // The selected configuration is read from user storage under ConfigurationKey when the
            // object is built.
            Configuration = UserStorage.Instance.Get(ConfigurationKey);
        }

        /// <summary>用户存储中所选配置的键</summary>
        public static readonly Guid ConfigurationKey = new Guid("{3F0C6A2E-8B1D-4E57-A9C4-5D2E7B61F083}");

        /// <summary>所选配置：插件目录下的子目录名，其中的文件代替插件目录中的同名文件；启动时从用户存储读出</summary>
        public string Configuration { get; set; }

        /// <summary>程序目录</summary>
        public string WorkingDirectory { get; private set; }

        /// <summary>插件文件（*.addin）目录</summary>
        public string ConfigDirectory { get; private set; }

        /// <summary>用户数据目录：参数、动态数据、统计记录</summary>
        public string UserDirectory { get; private set; }

        /// <summary>数据目录：参数模板和数据文件</summary>
        public string DataDirectory { get; private set; }
    }

    /// <summary>
    /// 运行时：读取插件树，构建数据管理器、内核、机床状态和应用程序，并依次
    /// Build、Initialize、加载参数、Configure、Initiate，运行应用程序，退出时保存并释放。
    /// 运行时的组成部分是虚拟路径 /NcStudio/Runtime 下的插件。
    /// </summary>
    public class MCRuntime
    {
        private const string RuntimePath = "/NcStudio/Runtime";

        /// <summary>
        /// Holds the kernels in add-in order. CurrentKernel is the first one, and Exit empties the
        /// list.
        /// </summary>
        private readonly List<MCKernel> kernels = new List<MCKernel>();

        public MCRuntime()
            : this(AppDomain.CurrentDomain.BaseDirectory)
        {
        }

        public MCRuntime(string workingDirectory)
        {
            StartupSetting = new StartupSetting(workingDirectory);
            AddIns = new AddInTree();
            // Each new runtime replaces the static Instance, so the most recently constructed one
            // is current.
            Instance = this;
        }

        /// <summary>
        /// 当前运行时
        /// </summary>
        public static MCRuntime Instance { get; private set; }

        /// <summary>
        /// 是否在界面设计器中（设计器中不启动运行时）
        /// </summary>
        public static bool IsDesignerMode { get; set; }

        /// <summary>
        /// 运行时持有的互斥体，程序退出时关闭
        /// </summary>
        public static Mutex Mutex { get; set; }

        public StartupSetting StartupSetting { get; private set; }

        public AddInTree AddIns { get; private set; }

        public MCDataManager DataManager { get; private set; }

        public MCMachineState Machine { get; private set; }

        public IEnumerable<MCKernel> Kernels
        {
            get { return kernels; }
        }

        /// <summary>
        /// 第一个内核
        /// </summary>
        public MCKernel CurrentKernel
        {
            get { return kernels.FirstOrDefault(); }
        }

        /// <summary>
        /// 应用程序；在 Start 之前设置时不再从插件创建
        /// </summary>
        public IMCApplication Application { get; set; }

        #region 构建进度消息
        /// <summary>
        /// 构建进度消息参数
        /// </summary>
        public class MessageEventArgs : EventArgs
        {
            /// <summary>
            /// 各组件构建时共用的消息参数
            /// </summary>
            public static readonly MessageEventArgs arg = new MessageEventArgs();

            public string Message { get; set; }
        }

        /// <summary>
        /// 构建进度消息
        /// </summary>
        public event EventHandler<MessageEventArgs> Message;

        public void RaiseMessageEvent(MessageEventArgs e)
        {
            // Copies the delegate to a local so a handler removed on another thread cannot leave
            // it null between the check and the call.
            EventHandler<MessageEventArgs> handler = Message;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion

        /// <summary>
        /// 按虚拟路径获取组件，如 "/Kernel0/Channel0/GWorkcoor0"；找不到或类型不符时返回 null
        /// </summary>
        public T GetComponent<T>(string path) where T : class
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }
            // The top-level names searched are the kernels, the data manager and the machine
            // state. The d != null filter skips the latter two before Start has set them.
            IEnumerable<IMCName> components = kernels.Cast<IMCName>().Concat(new IMCName[] { DataManager, Machine });
            IMCName component = null;
            foreach (string name in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (components == null)
                {
                    return null;
                }
                component = components.FirstOrDefault(d => d != null && d.Name == name);
                if (component == null)
                {
                    return null;
                }
                IMCContainer container = component as IMCContainer;
                // A part that is not an IMCContainer ends the walk. Any further path segment then
                // returns null.
                components = container == null ? null : container.Components;
            }
            // For "/Kernel0/Channel0/GWorkcoor0", each segment selects by Name among the previous
            // part's Components.
            return component as T;
        }

        /// <summary>
        /// 查找插件使用的文件：绝对路径原样返回；相对路径依次在插件文件目录、数据目录、用户目录、
        /// 程序目录中查找，都不存在时返回数据目录中的路径
        /// </summary>
        public string SearchFile(IAddInType addInType, string fileName)
        {
            if (Path.IsPathRooted(fileName))
            {
                return fileName;
            }
            // Search order is the add-in file's own folder, then data, then User, then the working
            // directory. The first existing file wins.
            string[] directories = { Path.GetDirectoryName(addInType.AddInPath), StartupSetting.DataDirectory,
                StartupSetting.UserDirectory, StartupSetting.WorkingDirectory };
            foreach (string directory in directories)
            {
                string file = Path.Combine(directory, fileName);
                if (File.Exists(file))
                {
                    return file;
                }
            }
            return Path.Combine(StartupSetting.DataDirectory, fileName);
        }

        /// <summary>
        /// 构建并启动运行时：Build、Initialize、加载参数，创建应用程序，Configure、Initiate 内核，
        /// 最后配置数据管理器（动态数据的定时保存经由应用程序执行）
        /// </summary>
        public void Start()
        {
            Directory.CreateDirectory(StartupSetting.UserDirectory);
            Directory.CreateDirectory(StartupSetting.DataDirectory);
            // The mutex is created already owned by this thread and is closed in Exit.
            Mutex = new Mutex(true, "Bravevia.MotionControl.Runtime");
            // 语言：中文（中性资源）和英文（没有英文资源，文字仍取中性资源），用户选定的语言在其中时生效；语言对整个进程只初始化一次
            if (LocalizedCulture.Cultures == null)
            {
                LocalizedCulture.Initialize(new StringCollection { "zh-CN", "en-US" }, "zh-CN", AppDomain.CurrentDomain, StartupSetting.DataDirectory);
            }
            // Files in the selected configuration subfolder replace same-named add-in files.
            AddIns.Load(StartupSetting.ConfigDirectory, StartupSetting.Configuration);
            Log.LogEvent("s.runtime", LogLevel.Information, "运行时目录：" + StartupSetting.WorkingDirectory);

            // Parts of any other type are built but not kept.
            foreach (IAddInType addInType in AddIns.GetAddInTypes(RuntimePath, true))
            {
                object part = BuildPart(addInType);
                if (part is MCDataManager)
                {
                    DataManager = (MCDataManager)part;
                    DataManager.Owner = this;
                }
                else if (part is MCMachineState)
                {
                    Machine = (MCMachineState)part;
                    Machine.Owner = this;
                }
                else if (part is MCKernel)
                {
                    ((MCKernel)part).Owner = this;
                    kernels.Add((MCKernel)part);
                }
            }

            DataManager.Initialize();
            foreach (MCKernel kernel in kernels)
            {
                // All kernels are initialized after the data manager and before the machine state.
                kernel.Initialize();
            }
            Machine.Initialize();
            // 所有组件都已注册参数，再将文件中的参数值加载到组件
            DataManager.Load();

            // 组件在 Configure 中订阅应用程序的 Loaded 事件，所以应用程序在配置内核之前创建
            if (Application == null)
            {
                // Only the first add-in under the Application path is used, and the result is null
                // if it is not an IMCApplication.
                Application = BuildPart(AddIns.GetAddInTypes(RuntimePath + "/Application", true)[0]) as IMCApplication;
            }
            foreach (MCKernel kernel in kernels)
            {
                kernel.Configure();
            }
            Machine.Configure();
            // Every kernel and the machine state are configured before any kernel is initiated.
            foreach (MCKernel kernel in kernels)
            {
                kernel.Initiate();
            }
            foreach (MCKernel kernel in kernels)
            {
                Log.LogEvent("s.runtime", LogLevel.Information, string.Format("{0}：设备 {1}（{2}{3}），轴 {4}，通道 {5}", kernel.Name,
                    kernel.Device.Name, kernel.Device.BoardDescription, kernel.Device.IsSimulation ? "，仿真" : string.Empty,
                    string.Join(" ", kernel.Axes.Select(d => d.Description)),
                    string.Join(" ", kernel.Channels.Select(d => d.Name + "=" + d.ChannelState.GetDescription()))));
            }

            // Configured last, so any dynamic-data save that goes through the application has it
            // in place.
            DataManager.Configure();
        }

        private object BuildPart(IAddInType addInType)
        {
            object part = AddIns.BuildAddIn(addInType);
            if (part == null)
            {
                // A part the add-in tree cannot build stops Start, and the message names the
                // add-in's Class attribute.
                throw new Exception(string.Format(Properties.Resources.Exception_ObjectInitializeError, addInType.Element.GetAttribute("Class")));
            }
            return part;
        }

        /// <summary>
        /// 启动运行时并运行应用程序，应用程序结束后退出
        /// </summary>
        public void Run()
        {
            try
            {
                Start();
                Application.Run();
            }
            catch (Exception ex)
            {
                // Failures from Start or Application.Run are shown and logged, not rethrown.
                Log.ShowEvent("s.runtime", LogLevel.Error, ex.ToString());
            }
            finally
            {
                // Runs even if Start failed partway. Exit checks IsConfigured before touching
                // anything.
                Exit();
            }
        }

        /// <summary>
        /// 保存数据并释放内核
        /// </summary>
        public void Exit()
        {
            if (DataManager != null && DataManager.IsConfigured)
            {
                DataManager.Exit();
            }
            // 只有配置完成的内核才有设备和定时器可停止
            foreach (MCKernel kernel in kernels.Where(d => d.IsConfigured))
            {
                kernel.Dispose();
            }
            // Unconfigured kernels are dropped without Dispose.
            kernels.Clear();
            if (Mutex != null)
            {
                Mutex.Close();
                Mutex = null;
            }
            Log.LogEvent("s.runtime", LogLevel.Information, "运行时已退出");
            // The log is closed last, after the exit message is written.
            Log.Close();
        }
    }
}
