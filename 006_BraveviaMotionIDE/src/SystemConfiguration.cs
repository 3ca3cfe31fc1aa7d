/*
 * Lists the selectable configurations and remembers the chosen one: Default first, then each
 * subdirectory name under the runtime's config directory, with the choice kept in user storage
 * under the startup setting's key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 系统配置：程序的插件目录（config）本身即默认配置 Default，其下的各个子目录是其他配置；
    /// 选中的配置保存在用户存储中，运行时下次启动时以其子目录中的文件代替插件目录中的同名文件
    /// </summary>
    public class SystemConfiguration
    {
        private const string DefaultConfig = "Default";

        private static readonly SystemConfiguration instance = new SystemConfiguration();

        public static SystemConfiguration Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// 可选的配置名称
        /// </summary>
        public IEnumerable<string> Configs
        {
            get
            {
                string directory = MCRuntime.Instance.StartupSetting.ConfigDirectory;
                // Default always leads the list, and a missing config directory yields only
                // Default, so Current can always be set back to it.
                return new[] { DefaultConfig }.Concat(Directory.Exists(directory)
                    ? Directory.GetDirectories(directory).Select(d => Path.GetFileName(d))
                    : Enumerable.Empty<string>());
            }
        }

        /// <summary>
        /// 选中的配置；不是可选配置时抛出异常
        /// </summary>
        public string Current
        {
            // An unset key in user storage reads as Default.
            get { return UserStorage.Instance.Get(StartupSetting.ConfigurationKey) ?? DefaultConfig; }
            set
            {
                // Checks against the directory listing at the time of the call, so a subdirectory
                // removed since startup is rejected; an accepted value is saved at once.
                if (!Configs.Contains(value))
                {
                    throw new ArgumentException(value);
                }
                UserStorage.Instance.Set(StartupSetting.ConfigurationKey, value);
                UserStorage.Instance.Save();
            }
        }
    }
}
