/*
 * Process-wide singleton wrapping SystemConfiguration.Instance: it lists the known configurations
 * and reads or switches the active one, turning failures into return values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    public class ConfigManager
    {
        /// <summary>
        /// Created once when the type is first used; GetInstance always returns this same object.
        /// </summary>
        private static readonly ConfigManager instance = new ConfigManager();

        public static ConfigManager GetInstance()
        {
            return instance;
        }

        public List<string> GetConfigList()
        {
            return SystemConfiguration.Instance.Configs.ToList();
        }

        public bool SetActivateConfig(string config)
        {
            try
            {
                // Any exception while switching is swallowed and reported as false.
                SystemConfiguration.Instance.Current = config;
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }

        public string GetActivateConfig()
        {
            try
            {
                return SystemConfiguration.Instance.Current;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
