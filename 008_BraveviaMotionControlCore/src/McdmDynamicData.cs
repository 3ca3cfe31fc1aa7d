/*
 * Keeps dynamic parameters in a binary file in the user directory and saves them on a timer.
 * Initialize resolves the file path and reads the source from the file, falling back to the .bak
 * copy, and Load then applies what was read. Configure starts a timer that queues Save on the
 * application at the kernel's DynSaveInterval. Exit, also reached through Dispose, stops the
 * timer, copies the file to .bak and saves again, so it needs Configure to have created the timer
 * first.
 */
namespace Bravevia.MotionControl.Core
{
    using System;
    using System.Threading;
    using System.IO;
    using Bravevia.Utility;

    internal class McdmDynamicData : IDisposable
    {
        private string backupExtension;
       
        private Timer parameterTimer;

        /// <summary>
        /// 初始化参数数据实例。
        /// </summary>
        public McdmDynamicData()
        {
            // Initialize hard-codes the same extension when it looks for the backup, so Backup
            // writes the file that Initialize falls back to.
            this.backupExtension = ".bak";

            // A relative name that Initialize makes absolute under the user directory.
            this.FileName = "dynamicparameter.bin";

            this.Dynamic = new ParameterManager();
        }
        public string FileName
        {
            get;
            set;
        }

        /// <summary>
        /// 判断文件是否存在
        /// </summary>
        public bool Exist
        {
            get { return File.Exists(this.FileName); }
        }

        /// <summary>
        /// 动态参数
        /// </summary>
        public ParameterManager Dynamic
        {
            get;
            private set;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Initialize()
        {
            this.FileName = GetPath(MCRuntime.Instance.StartupSetting.UserDirectory, this.FileName, string.Empty);

            ParameterBinaryFile dynamicFile = new ParameterBinaryFile(this.FileName);

            try
            {
                // A successful load of the main file ends here. Otherwise the .bak copy is tried,
                // and if that is missing or fails too, nothing is loaded.
                if (LoadFile(dynamicFile))
                {
                    return;
                }

                string bakFile = Path.ChangeExtension(this.FileName, ".bak");

                if (!File.Exists(bakFile))
                {
                    return;
                }

                ParameterBinaryFile bakDynamicFile = new ParameterBinaryFile(bakFile);

                LoadFile(bakDynamicFile);
            }
            catch (Exception )
            {
            }
            finally
            {
                // Runs even after a load from the backup or an exception, so later saves go to the
                // main file and not to the .bak.
                this.Dynamic.ParameterFile = dynamicFile;
            }
        }

        /// <summary>
        /// 构造定时器
        /// </summary>
        public void Configure()
        {
            // A due time of 0 makes the first save fire at once, then again every DynSaveInterval
            // milliseconds. The callback runs on a thread-pool thread, so Save is handed to the
            // application through BeginCall instead of running there.
            this.parameterTimer = new Timer(
                                 new TimerCallback((o) =>
                                {
                                    MCRuntime.Instance.Application.BeginCall(new Action(Save), null);
                                }),
                               null, 0, MCRuntime.Instance.CurrentKernel.DynSaveInterval);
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
                // Returns false for a null file, a null manager, a missing file or a failed
                // LoadSource; an exception is logged and also gives false. The manager's
                // ParameterFile is left pointing at the file that was tried.
                if (null == parameterFile)
                {
                    return false;
                }

                if(null == this.Dynamic)
                {
                    return false;
                }
                
                this.Dynamic.ParameterFile = parameterFile;

                if (null == this.Dynamic.ParameterFile)
                {
                    return false;
                }

                if (!this.Dynamic.ParameterFile.Exists())
                {
                    return false;
                }

                if (!Dynamic.LoadSource())
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.ShowEvent("s.parameter.loadFile", LogLevel.Error, "加载参数失败!文件名" + Dynamic.ParameterFile.FileName + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// 备份
        /// </summary>
        public void Backup()
        {
            // With no file yet there is nothing to back up; otherwise any existing .bak copy is
            // overwritten.
            if(!File.Exists(FileName))
            {
                return;
            }

            string bakFileName = Path.ChangeExtension(this.FileName, this.backupExtension);
            File.Copy(FileName, bakFileName, true);
        }

        /// <summary>
        /// 保存参数
        /// </summary>
        public void Save()
        {
            // Save failures are swallowed, so a failing timer save does not break the application
            // callback or Exit.
            try
            {
                this.Dynamic.Save();
            }
            catch(Exception)
            {
            }            
        }

        /// <summary>
        /// 加载参数
        /// </summary>
        public void Load()
        {
            // Values are applied only when a file source was read during Initialize.
            if(null != Dynamic.SourceFromFileDictionary)
            {
                Dynamic.Load();
            }
        }

        /// <summary>
        /// 获取完整文件名称
        /// </summary>
        private static string GetPath(string dir, string defaultFileName, string replaceFileName)
        {
            // A non-empty replacement name wins over the default, and whichever is chosen is
            // joined to dir unless it is rooted. Example: "dynamicparameter.bin" with an empty
            // replacement becomes Path.Combine(dir, "dynamicparameter.bin").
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
            // Backup runs before Save, so the .bak keeps the last saved state and the main file
            // receives the current one.
            parameterTimer.Dispose();

            this.Backup();
            this.Save();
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
                    // Separators '/' become '_', so "A/B" is looked up as "A_B"; an empty path or
                    // a lookup exception gives null.
                    return Dynamic.GetParaemterNode(path.Replace('/', '_'));
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            this.Exit();
        } 
    }
}
