/*
 * Holds runtime state nodes in a ParameterManager and looks them up by path, creating nodes on
 * demand under a GlobalState category. Paths that begin with GlobalState are served by
 * GetGlobalState; all others go to the manager with '/' turned into '_'.
 */
namespace Bravevia.MotionControl.Core
{
    using System;
    using Bravevia.Utility;

    internal class McdmStateData
    {
        /// <summary>
        /// 初始化参数数据实例。
        /// </summary>
        public McdmStateData()
        {
            this.State = new ParameterManager();
        }

        /// <summary>
        /// 状态变量管理
        /// </summary>
        public ParameterManager State
        {
            get;
            private set;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// globalstate
        /// </summary>
        protected ParameterCategoryNode globalState;

        /// <summary>
        /// 返回一个路径指向的参数节点
        /// 
        /// 如数控内核/插补 返回内核/插补下的“参数节点”的实例
        /// 其需要继续调用getpid返回具体参数项
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public IParameterNode GetGlobalState(string path)
        {
            try
            {
                // Only names[1] is used, so "GlobalState_Feed" gives the key "Feed". The category
                // is created on the first path with two or more parts. A path without '_' throws
                // and returns null.
                string[] names = path.Split('_');
                // 若是创建全局节点
                if (null == globalState && names.Length > 1)
                {
                    globalState = State.Create("GlobalState");
                }

                // 检测key是否存在相应节点，且不更新全局节点，直接返回
                IParameterNode propertyNode;
                // An existing key returns its node unchanged, so repeated calls share one value.
                if (globalState.ParameterNodes.TryGetValue(names[1], out propertyNode))
                {
                    return propertyNode;
                }

                // 不存在节点，则创建节点
                double value = 0;
                // Each new key gets its own captured local as storage, starting at 0, and the node
                // reads and writes only that variable.
                propertyNode = globalState.CreateParamterNode<double>(names[1], () => { return value; }, (d) => { value = d; });

                return propertyNode;
            }
            catch (Exception )
            {
                return null;
            }
        }

        /// <summary>
        /// 返回一个路径指向的状态节点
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
                if (string.IsNullOrWhiteSpace(path))
                {
                    return null;
                }

                // "GlobalState/Feed" becomes "GlobalState_Feed" and is routed to GetGlobalState.
                string tempPath = path.Replace('/', '_');
                if (tempPath.StartsWith("GlobalState"))
                {
                    return GetGlobalState(tempPath);
                }
                else
                {
                    return this.State.GetParaemterNode(tempPath);
                }
            }
            catch (Exception )
            {
            }

            return null;
        }

        /// <summary>
        /// 程序退出时调用
        /// </summary>
        public void Exit()
        {
        }
    }
}
