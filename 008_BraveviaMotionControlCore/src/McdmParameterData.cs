/*
 * Loads and stores the main parameter set in a binary file under the user directory, with an XML
 * template in the data directory as the last source. Initialize tries the binary file, then
 * parameter.bak, then the other parameter*.bak files, then the template. Whatever happens, it
 * leaves the binary file as the manager's target, and each failed load keeps a time-stamped .err
 * copy. Load applies the values that were read and can write them out to the template. Exit and
 * Restore write a time-stamped .bak and save; Restore then starts a new process and ends this one.
 */
namespace Bravevia.MotionControl.Core
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Security.Permissions;
    using Bravevia.Utility;

    internal class McdmParameterData
    {
        /// <summary>
        /// 备份参数文件的文件扩展名
        /// </summary>
        private string backupExtension;
        /// <summary>
        /// 错误文件备份的文件扩展名
        /// </summary>
        private string errorBinExtension;

        /// <summary>
        /// 初始化参数数据实例。
        /// </summary>
        public McdmParameterData()
        {
            // AddDateNowFileName gives .err names to copies taken when a load fails and .bak names
            // to exit and restore backups. The dated .bak files match the parameter*.bak pattern
            // that Initialize searches.
            this.errorBinExtension = ".err";
            this.backupExtension = ".bak";

            this.FileName = "parameter.bin";
            this.Template = "parameter.xml";

            // Starts false; Initialize sets it when LoadParaBak has to write the template.
            this.needSaveXml = false;
          

            this.Parameter = new ParameterManager();
        }

        /// <summary>
        /// 扩展参数文件
        /// </summary>
        private ParameterBinaryFile binaryFile;
        /// <summary>
        /// 用XML方式参数存储
        /// </summary>
        private ParameterXmlFile xmlFile;

        /// <summary>
        /// 需要从xml中得到保存参数
        /// </summary>
        private bool needSaveXml;

        /// <summary>
        /// 参数文件名
        /// </summary>
        public string FileName
        {
            get;
            set;
        }

        /// <summary>
        /// 模板文件名
        /// </summary>
        public string Template
        {
            get;
            set;
        }

        /// <summary>
        /// 判断默认参数文件是否存在
        /// </summary>
        public bool ExistParameter
        {
            get { return File.Exists(this.FileName); }
        }

        /// <summary>
        /// 判断模板文件是否存在
        /// </summary>
        public bool ExistTemplate
        {
            get { return File.Exists(this.Template); }
        }

        /// <summary>
        /// 参数管理
        /// </summary>
        public ParameterManager Parameter
        {
            get;
            private set;
        }


        /// <summary>
        /// 初始化
        /// </summary>
        public void Initialize()
        {
            try
            {
                // The binary file is resolved relative to the user directory and the template
                // relative to the data directory.
                this.FileName = GetPath(MCRuntime.Instance.StartupSetting.UserDirectory, this.FileName, string.Empty);
                this.Template = GetPath(MCRuntime.Instance.StartupSetting.DataDirectory, this.Template, string.Empty);

                this.binaryFile = new ParameterBinaryFile(this.FileName);
                this.xmlFile = new ParameterXmlFile(this.Template);

                // A good binary file ends the search, and the finally block still runs.
                if (LoadFile(this.binaryFile))
                {
                    return;
                }

                //从指定的路径下检索后缀为bak的文件
                string[] files = Directory.GetFiles(MCRuntime.Instance.StartupSetting.UserDirectory, "parameter*.bak");

                //文件名排序
                Array.Sort(files);

                IEnumerable<string> querysort = files.Reverse();

                string backfile = string.Empty;

                if (null != querysort && querysort.Count() > 0)
                {
                    // The last entry of the reversed list is the first file in Array.Sort order.
                    // It is used only if its path contains "parameter.bak", the name that Backup
                    // writes.
                    backfile = querysort.Last();
                }

                //确定最新的备份文件是parameter.Bak
                if (!string.IsNullOrEmpty(backfile) && backfile.Contains("parameter.bak"))
                {
                    // The chosen backup is passed to the binary file's Restore, and the binary
                    // file is then loaded again.
                    this.binaryFile.Restore(backfile);

                    if (LoadFile(this.binaryFile))
                    {
                        return;
                    }
                }

                //找不到parameter.bak，则采用日期时间命名的bak文件导入老参数
                foreach (string fileName in querysort)
                {
                    // Each backup is tried in reverse sort order until one loads, including one
                    // already tried above.
                    this.binaryFile.Restore(fileName);

                    if (LoadFile(this.binaryFile))
                    {
                        return;
                    }
                }

                // Last resort is the XML template. If it loads, the flag takes
                // StringCache.Instance.mark; if it does not, the flag is set so that LoadParaBak
                // writes the template.
                this.needSaveXml = LoadFile(this.xmlFile) ? StringCache.Instance.mark :  true;
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs on every path, exceptions included, so later saves and backups target the
                // binary file even when the values came from a backup or the template.
                this.Parameter.ParameterFile = this.binaryFile;

                if (!this.needSaveXml)
                {
                    // A flag that is still false is raised when the template file does not exist,
                    // so a missing template gets written.
                    this.needSaveXml = !this.xmlFile.Exists();
                }
            }
        }

        private void BackupByDateNow()
        {
            // Copies the current parameter file to a dated .bak name beside FileName.
            Parameter.ParameterFile.Backup(AddDateNowFileName(this.FileName, backupExtension));
        }
        private string AddDateNowFileName(string fileName ,string extension)
        {
            // Example: a FileName ending in parameter.bin with ".bak" gives "parameter_", then the
            // yyyy-MM-dd-HH-mm-ss stamp, then ".bak", in the same directory. The stamp has a
            // resolution of one second.
            string backFileName = Path.GetFileNameWithoutExtension(fileName) + "_" +
                System.DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + extension;

            string dirName = Path.GetDirectoryName(fileName);

            string backFilePath = Path.Combine(dirName, backFileName);

            return backFilePath;
        }
        private void SaveErrorBinByDateNow()
        {
            // Copies whatever file the manager points at, which is the one whose load just failed,
            // to a dated .err name built from FileName.
            Parameter.ParameterFile.Backup(AddDateNowFileName(this.FileName, this.errorBinExtension));
        }

        /// <summary>
        /// 备份
        /// </summary>
        public void Backup()
        {
            // Writes parameter.bak, the name Initialize prefers among the backups.
            this.Parameter.ParameterFile.Backup(Path.ChangeExtension(this.FileName, this.backupExtension));
        }

        /// <summary>
        /// 加载参数
        /// </summary>
        public void Load()
        {
            LoadParaBak();
        }

        /// <summary>
        /// 保存参数
        /// </summary>
        public void Save()
        {
            this.Parameter.Save();            
        }

        /// <summary>
        /// 获取完整路径
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="defaultFileName"></param>
        /// <param name="replaceFileName"></param>
        /// <returns></returns>
        internal static string GetPath(string dir, string defaultFileName, string replaceFileName)
        {
            // A non-empty replaceFileName is used instead of defaultFileName. A relative result is
            // joined to dir, and a rooted one is returned unchanged.
            if (string.IsNullOrWhiteSpace(replaceFileName))
            {
                if (!Path.IsPathRooted(defaultFileName))
                {
                    return Path.Combine(dir, defaultFileName);
                }
                return defaultFileName;
            }
            else
            {
                if (!Path.IsPathRooted(replaceFileName))
                {
                    return Path.Combine(dir, replaceFileName);
                }
                else
                {
                    return replaceFileName;
                }
            }
        }

        /// <summary>
        /// 程序退出时调用
        /// </summary>
        public void Exit()
        {
            // The dated backup is taken from the file before Save overwrites it.
            BackupByDateNow();
            this.Save();
        }
       
        /// <summary>
        /// 用指定的备份文件还原最新的参数
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        [HostProtection(SecurityAction.LinkDemand, SharedState=true, Synchronization=true, ExternalProcessMgmt=true, SelfAffectingProcessMgmt=true)]
		[PermissionSet(SecurityAction.InheritanceDemand, Name="FullTrust")]
		[PermissionSet(SecurityAction.LinkDemand, Name="FullTrust")]
        public bool Restore(string fileName)
        {
            // Current values are backed up and saved first, and the given backup is restored into
            // the parameter file. The entry assembly is then started again with the "Restart"
            // argument and this process is killed. Any exception on the way returns false.
            try
            {
                BackupByDateNow();
                this.Save();

                Parameter.ParameterFile.Restore(fileName);
                
                Process.Start(Assembly.GetEntryAssembly().Location, "Restart");

                Process.GetCurrentProcess().Kill();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 返回一个路径指向的参数节点
        /// 
        /// 如数控内核/插补 返回内核/插补下的“参数节点”的实例
        /// 其需要继续调用getpid返回具体参数项
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public IParameterNode GetParaemterNode(string path)
        {
           try
            {
                if (!string.IsNullOrWhiteSpace(path))
                {
                    // Separators '/' become '_' before lookup; an empty path or a lookup exception
                    // gives null.
                    return Parameter.GetParaemterNode(path.Replace('/', '_'));
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// 加载参数文件
        /// </summary>
        /// <param name="parameterFile"></param>
        /// <returns></returns>
        private bool LoadFile(IParameterFile parameterFile)
        {
            try
            {
                if (null == parameterFile)
                {
                    return false;
                }

                // A missing file gives false without an .err copy. A file that exists but fails to
                // load, or throws, is first copied to a dated .err file. The manager keeps
                // pointing at this file afterwards.
                if(!parameterFile.Exists())
                {
                    return false;
                }

                Parameter.ParameterFile = parameterFile;                

                if (!Parameter.Load())
                {
                    SaveErrorBinByDateNow();
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                SaveErrorBinByDateNow();
                Log.ShowEvent("s.parameter.loadFile", LogLevel.Error, "加载参数失败!文件名" + Parameter.ParameterFile.FileName + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// 若已从文件读取参数源，加载参数信息
        /// 若需要，将参数保存到xml格式的文件中
        /// 最后恢复使用二进制参数文件
        /// </summary>
        public void LoadParaBak()
        {
            // 若已从文件读取参数源，则加载参数
            if (null != Parameter.SourceFromFileDictionary)
            {
                Parameter.Load();
            }

            // 需要时将参数保存到xml格式的文件
            if (null != xmlFile && needSaveXml)
            {
                // Save writes to whatever ParameterFile is set, so the template is put in place
                // for this one call only.
                Parameter.ParameterFile = this.xmlFile;
                this.Save();
            }

            Parameter.ParameterFile = this.binaryFile;
        }

        /// <summary>
        /// 备份参数信息
        /// </summary>
        /// <returns></returns>
        public string[] GetBackupFileInfos()
        {
            // Returns the full paths of every parameter*.bak in FileName's directory, dated ones
            // and parameter.bak alike, unsorted.
            string[] files = System.IO.Directory.GetFiles(System.IO.Path.GetDirectoryName(FileName), "parameter*.bak");

            return files;
        }
    }
}
