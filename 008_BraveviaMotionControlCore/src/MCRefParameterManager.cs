/*
 * Resolves a parameter name through the reference-data dictionary to a path, then fetches that
 * parameter node from the runtime's DataManager.
 */
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 参数配置管理器
    /// </summary>
    public class MCRefParameterManager : AbstractRefDataManager
    {
        public MCRefParameterManager() : base("RefDataParameters/RefDataParameter", "Path") { }

        public IParameterNode GetParameterNode(string name)
        {
            return GetParameterNode(name, false);
        }

        /// <summary>
        /// Returns null when the dictionary is not loaded or the name is absent, after calling
        /// ThrowNotFindRefData with the caller's throw flag.
        /// </summary>
        public IParameterNode GetParameterNode(string name, bool thowExection)
        {
            if (RefDataDictionary == null)
            {
                ThrowNotFindRefData(thowExection);
                return null;
            }

            string match = string.Empty;
            if (!RefDataDictionary.TryGetValue(name, out match))
            {
                ThrowNotFindRefData(thowExection);
                return null;
            }
            return MCRuntime.Instance.DataManager.GetParaemterNode(match);
        }
    }
}
