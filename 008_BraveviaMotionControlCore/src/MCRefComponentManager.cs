using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 参考运动控制组件的管理器，该类型运动控制组件没有父节点。
    /// </summary>
    public class MCRefComponentManager : AbstractRefDataManager
    {
        /// <summary>
        /// 初始化 <see cref="MCRefComponentManager"/> 对象。
        /// </summary>
        public MCRefComponentManager()
            : base("RefComponents/RefComponent", "Path")
        { }

        /// <summary>
        /// 返回名称为 name 的参考运动控制组件，如果该参考组件为细分，则返回其实例。如果没有
        /// 找到指定数组索引的参考数据，则返回 default(T) 。
        /// </summary>
        /// <typeparam name="T">返回值类型。</typeparam>
        /// <param name="name">参考组件的名称。</param>
        /// <returns>参考运动控制组件的实例，如果没有找到，则返回 default(T)。</returns>
        public T GetComponent<T>(string name) where T : class
        {
            // Missing data yields null here rather than an exception.
            return GetComponent<T>(name, false);
        }

        /// <summary>
        /// 返回名称为 name 的参考运动控制组件，如果该参考组件为细分，则返回其实例。如果没有
        /// 找到指定数组索引的参考数据，则返回 default(T)。
        /// </summary>
        /// <typeparam name="T">返回值类型。</typeparam>
        /// <param name="name">参考组件的名称。</param>
        /// <param name="thowExection">如果为 true 并且没有找到指定数组索引的参考数据，
        /// 则抛出一个 NotFindRefDataException。如果为 false ，当没有找到指定数组索引的参考数据，
        /// 则返回 default(T) 。</param>
        /// <returns>参考组件的实例。</returns>
        public T GetComponent<T>(string name, bool thowExection) where T : class
        {
            // Before any reference data is loaded, every lookup counts as not found.
            if (RefDataDictionary == null)
            {
                ThrowNotFindRefData(thowExection);
                return default(T);
            }

            string componentName = string.Empty;
            // The dictionary maps the reference name to a runtime component name, which is then
            // resolved by the runtime.
            if (!RefDataDictionary.TryGetValue(name, out componentName))
            {
                ThrowNotFindRefData(thowExection);
                return default(T);
            }

            T component = MCRuntime.Instance.GetComponent<T>(componentName);
            // A name that resolves to no runtime component, or to one of another type, is treated
            // the same as a missing entry.
            if (component == null)
            {
                ThrowNotFindRefData(thowExection);
            }
            return component;
        }
    }
}
