using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 系统配置：程序的插件目录（config）下的各个配置子目录，以及选中的配置
    /// </summary>
    public class SystemConfiguration
    {
        private static readonly SystemConfiguration instance = new SystemConfiguration();

        private string current = string.Empty;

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
                return Directory.Exists(directory)
                    ? Directory.GetDirectories(directory).Select(d => Path.GetFileName(d))
                    : Enumerable.Empty<string>();
            }
        }

        /// <summary>
        /// 选中的配置；不是可选配置时抛出异常
        /// </summary>
        public string Current
        {
            get { return current; }
            set
            {
                if (!Configs.Contains(value))
                {
                    throw new ArgumentException(value);
                }
                current = value;
            }
        }
    }
}
