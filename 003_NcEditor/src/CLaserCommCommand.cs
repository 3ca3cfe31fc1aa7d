/*
 * Lets an editor command write its argument into a laser parameter node, and allows it to run only
 * while the laser communication enable node holds true. Build reads the CommandName and Parameter
 * attributes from the add-in XML element and caches the enable node. CanExecute reads that cached
 * node on every call. Execute finds its target node by name each time it runs. Dispose or the
 * finalizer releases the cached node if it implements IDisposable and clears the field.
 */
using Bravevia.Motion.IDE;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;

namespace NcEditor
{
    public class CLaserCommCommand : Bravevia.Motion.IDE.CommandBase, System.IDisposable
    {
        public CLaserCommCommand()
        {
            m_strCommand = "";
            m_strParamName = "";
            m_pParamNodeEnable = null;
        }

        ~CLaserCommCommand()
        {
            Dispose(false);
        }

        private void ClearResources()
        {
            IParameterNode node = m_pParamNodeEnable;
            if (node != null)
            {
                System.IDisposable disposable = node as System.IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
                // Clearing the field makes a second cleanup call do nothing, and CanExecute
                // returns false afterwards.
                m_pParamNodeEnable = null;
            }
        }

        private void ClearResourcesOnFinalize()
        {
            IParameterNode node = m_pParamNodeEnable;
            if (node != null)
            {
                System.IDisposable disposable = node as System.IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
                m_pParamNodeEnable = null;
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool e_) 
        {
            if (e_)
            {
                ClearResources();
            }
            else
            {
                ClearResourcesOnFinalize();
            }
            return;
        }

        public void Dispose() 
        {
            Dispose(true);
            // Once explicit disposal has run, the finalizer is not needed.
            System.GC.SuppressFinalize(this);

            return;
        }

        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            System.Xml.XmlElement p_xml_ = addInType_.Element;
            m_strCommand = p_xml_.GetAttribute("CommandName");
            m_strParamName = p_xml_.GetAttribute("Parameter");

            // If the runtime or its data manager is not available yet, the field stays null and
            // CanExecute returns false.
            m_pParamNodeEnable = MCRuntime.Instance != null && MCRuntime.Instance.DataManager != null ? MCRuntime.Instance.DataManager.GetParaemterNode("RS232LaserComponent1_Enable"): null;
            
                    
            return base.Build(addInType_, ref buildError_);
        }

        /// <summary>
        /// 激光器通讯启用（RS232LaserComponent1_Enable）时可以执行
        /// </summary>
        public override bool CanExecute(object parameter_)
        {
            // The cast assumes the node holds a boolean; any other value type throws
            // InvalidCastException.
            return m_pParamNodeEnable != null && (bool)m_pParamNodeEnable.Value;
        }

        /// <summary>
        /// 命令参数写入 Parameter 所指的激光器数值（RS232LaserComponent1_ 之下），按数值的类型转换
        /// </summary>
        public override void Execute(object parameter_)
        {
            // The node name is the fixed prefix joined with the Parameter attribute that Build
            // read.
            IParameterNode node = MCRuntime.Instance.DataManager.GetParaemterNode("RS232LaserComponent1_" + m_strParamName);
            // The argument is converted to the type of the node's current value; for example, the
            // string "500" becomes the int 500 when the node holds an int. Invariant culture
            // parses "1.5" the same way on every locale. A null current value or an argument that
            // cannot be converted throws.
            node.Value = System.Convert.ChangeType(parameter_, node.Value.GetType(), System.Globalization.CultureInfo.InvariantCulture);
        }

        protected string m_strCommand;
        protected string m_strParamName;        
        protected IParameterNode m_pParamNodeEnable;
    }
}
