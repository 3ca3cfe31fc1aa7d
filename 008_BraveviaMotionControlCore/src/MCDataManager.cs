/*
 * Combines three data stores behind one runtime component: constant parameters, dynamic data and
 * state data. Build resolves the parameter, dynamic and template file paths from the add-in
 * element and the startup directories, then initializes the three stores; Configure, Load, Save,
 * Backup, Restore and Exit forward to the stores involved. Path-based reads and writes search the
 * state store first, then parameters, then dynamic data. A static verification delegate is pointed
 * at that lookup so parameter checks elsewhere can read values as doubles.
 */
using System;
using System.IO;
using System.Security.Permissions;
using System.Xml;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 数据管理器
    /// </summary>
    public class MCDataManager : MCAbstractComponent<MCRuntime>
    {
        /// <summary>
        /// 常量数据
        /// </summary>
        public ParameterManager Parameter { get { return this.mcdmParameter.Parameter; } }
        /// <summary>
        /// 动态数据
        /// </summary>
        public ParameterManager Dynamic { get { return this.mcdmDynamic.Dynamic; } }
        /// <summary>
        /// 状态数据
        /// </summary>
        public ParameterManager State { get { return this.mcdmState.State; } }

        /// <summary>
        /// 是否存在常量数据
        /// </summary>
        public bool ExistParameter { get { return this.mcdmParameter.ExistParameter; } }

        /// <summary>
        /// 是否存在动态数据
        /// </summary>
        public bool ExistDynamic { get { return this.mcdmDynamic.Exist; } }
        /// <summary>
        /// 是否存在定义模板
        /// </summary>
        public bool ExistTemplate { get { return this.mcdmParameter.ExistTemplate; } }

        /// <summary>
        /// PLC指令列表
        /// </summary>
        private MCCommandManager commands;

        /// <summary>
        /// PLC指令列表
        /// </summary>
        public MCCommandManager Commands
        {
            get
            {
                // Created lazily on first access and then reused for the life of this manager.
                if (commands == null)
                {
                    commands = new MCCommandManager();
                }
                return commands;
            }
        }

        /// <summary>
        /// 常量数据管理器
        /// </summary>
        private McdmParameterData mcdmParameter = new McdmParameterData();
        /// <summary>
        /// 动态数据管理器
        /// </summary>
        private McdmDynamicData mcdmDynamic = new McdmDynamicData();
        /// <summary>
        /// 状态数据管理器
        /// </summary>
        private McdmStateData mcdmState = new McdmStateData();

        /// <summary>
        /// 构造函数
        /// </summary>
        public MCDataManager()
        {
            // The delegate is static, so the last MCDataManager constructed decides where
            // verification reads come from. The node's value must convert to double. An unknown
            // path makes GetParaemterNode return null, and the Value access then throws
            // NullReferenceException.
            ParameterVerifyFactory.Verify = (string path) => { return (double)Convert.ChangeType(this.GetParameterValue(path), typeof(double)); };
        }

        /// <summary>
        /// 当指定文件名为空时使用默认文件名，相对路径则合并到指定目录
        /// </summary>
        /// <param name="dir">默认的文件目录</param>
        /// <param name="defaultFileName">默认文件名</param>
        /// <param name="replaceFileName">要替换的新文件名</param>
        /// <returns>完整的文件路径</returns>
        private string GetPath(string dir, string defaultFileName, string replaceFileName)
        {
            // Example with dir "Data": an empty replacement and default "Param.xml" give "Data"
            // combined with "Param.xml"; a rooted replacement is returned unchanged; a relative
            // one is combined with dir. XmlElement.GetAttribute returns an empty string for a
            // missing attribute, which takes the first branch.
            if (string.IsNullOrWhiteSpace(replaceFileName))
            {
                if (!Path.IsPathRooted(defaultFileName))
                {
                    return Path.Combine(dir, defaultFileName);
                }
                return defaultFileName;
            }

            if (!Path.IsPathRooted(replaceFileName))
            {
                return Path.Combine(dir, replaceFileName);
            }

            return replaceFileName;
        }

        /// <summary>
        /// 构建
        /// </summary>
        /// <param name="addInType">数据管理器插件类型</param>
        /// <param name="buildError">构建错误</param>
        /// <returns>是否构建成功</returns>
        public override bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                buildError = string.Empty;

                string userDir = MCRuntime.Instance.StartupSetting.UserDirectory;
                string dataDir = MCRuntime.Instance.StartupSetting.DataDirectory;
                XmlElement elem = addInType.Element;

                // Parameter and dynamic files resolve against the user directory, while the
                // template resolves against the data directory; each store's current FileName or
                // Template serves as the default.
                this.mcdmParameter.FileName = GetPath(userDir, this.mcdmParameter.FileName, elem.GetAttribute("ParameterFileName"));
                this.mcdmDynamic.FileName = GetPath(userDir, this.mcdmDynamic.FileName, elem.GetAttribute("DynamicFileName"));

                this.mcdmParameter.Template = GetPath(dataDir, this.mcdmParameter.Template, elem.GetAttribute("TemplateFileName"));


                // The stores are initialized only after their paths are assigned and before
                // base.Build; the state store gets no path here.
                this.mcdmParameter.Initialize();
                this.mcdmDynamic.Initialize();
                this.mcdmState.Initialize();

                return base.Build(addInType, ref buildError);
            }
            catch (Exception e)
            {
                // Any exception from path resolution, store initialization or base.Build becomes a
                // false result with its message in buildError.
                buildError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// 执行配置相关的代码
        /// </summary>
        public override void Configure()
        {
            // Only the dynamic store takes part in configuration.
            this.mcdmDynamic.Configure();
            this.IsConfigured = true;
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        public void Load()
        {
            this.mcdmParameter.Load();
            this.mcdmDynamic.Load();
        }

        /// <summary>
        /// 加载参数背份
        /// </summary>
        public void LoadParaBak()
        {
            // Only the parameter store reads from its backup; dynamic data is reloaded from its
            // normal file just as in Load.
            this.mcdmParameter.LoadParaBak();
            this.mcdmDynamic.Load();
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        public void Save()
        {
            this.mcdmParameter.Save();
            // The backup is taken after the parameter file is written; dynamic data is neither
            // saved nor backed up here.
            this.mcdmParameter.Backup();
        }

        /// <summary>
        /// 不备份保存数据
        /// </summary>
        public void SaveWithoutBackup()
        {
            this.mcdmParameter.Save();
        }

        /// <summary>
        /// 获取备份的文件信息
        /// </summary>
        /// <returns></returns>
        public string[] GetBackupFileInfos()
        {
            return this.mcdmParameter.GetBackupFileInfos();
        }

        /// <summary>
        /// 备份动态数据
        /// </summary>
        public void Backup()
        {
            // Unlike Save, which backs up the parameter store, this backs up only the dynamic
            // store.
            this.mcdmDynamic.Backup();
        }

        /// <summary>
        /// 恢复之前备份的数据
        /// </summary>
        /// <param name="fileName">完整的备份文件名路径</param>
        /// <returns>恢复是否成功</returns>
        [PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
        [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
        [HostProtection(SecurityAction.LinkDemand, SharedState = true, Synchronization = true, ExternalProcessMgmt = true, SelfAffectingProcessMgmt = true)]
        public bool Restore(string fileName)
        {
            // Only the parameter store is restored, and its result is returned as is.
            return this.mcdmParameter.Restore(fileName);
        }

        public void Exit()
        {
            // The stores are told to exit in the order parameter, dynamic, state.
            this.mcdmParameter.Exit();
            this.mcdmDynamic.Exit();
            this.mcdmState.Exit();
        }

        public object GetParameterValue(string path)
        {
            return this.GetParaemterNode(path).Value;
        }


        public IParameterNode GetParaemterNode(string path)
        {
            // The first non-null node wins, so a path present in more than one store resolves to
            // the earliest in this order; null means no store knows the path.
            return mcdmState.GetParaemterNode(path) ??
                mcdmParameter.GetParaemterNode(path) ??
                mcdmDynamic.GetParaemterNode(path);
        }

        public void SetParameterValue(string path, object value)
        {
            IParameterNode node = GetParaemterNode(path);
            // Unknown paths are ignored without any report.
            if (node == null)
            {
                return;
            }
            node.Value = value;
        }
    }
}
