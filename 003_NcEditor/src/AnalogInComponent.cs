/*
 * Exposes up to eight analog input ports, looked up by the names AnalogIn1 to AnalogIn8, as
 * read-only integer values in the runtime's dynamic data. Configure resolves each port through the
 * component manager, configures only the ports it found, and registers a getter node for each of
 * them under a category named after this component. Each getter then reads the port's current
 * value whenever its node is queried. No category is created when none of the eight ports exists.
 */
using Bravevia.Utility;
using Bravevia.MotionControl.Core;

namespace NcEditor
{
    public class AnalogInComponent : MCAbstractComponent<MCKernel>
    {
        /// <summary>
        /// Each port field stays null when the component manager has no port with the matching
        /// name, and Configure then registers no node for it.
        /// </summary>
        protected AnalogPort m_AnalogPort1;
        protected AnalogPort m_AnalogPort2;
        protected AnalogPort m_AnalogPort3;
        protected AnalogPort m_AnalogPort4;
        protected AnalogPort m_AnalogPort5;
        protected AnalogPort m_AnalogPort6;
        protected AnalogPort m_AnalogPort7;
        protected AnalogPort m_AnalogPort8;

        public AnalogInComponent() : base()
        {

        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads the live port value on every call and casts it to int. It is registered as a node
        /// getter only when m_AnalogPort1 was found. The other seven getters follow the same
        /// pattern for their own port.
        /// </summary>
        public int GetAnalogIn1()
        {
            return (int)m_AnalogPort1.Value;
        }
        public int GetAnalogIn2()
        {
            return (int)m_AnalogPort2.Value;
        }
        public int GetAnalogIn3()
        {
            return (int)m_AnalogPort3.Value;
        }
        public int GetAnalogIn4()
        {
            return (int)m_AnalogPort4.Value;
        }
        public int GetAnalogIn5()
        {
            return (int)m_AnalogPort5.Value;
        }
        public int GetAnalogIn6()
        {
            return (int)m_AnalogPort6.Value;
        }
        public int GetAnalogIn7()
        {
            return (int)m_AnalogPort7.Value;
        }
        public int GetAnalogIn8()
        {
            return (int)m_AnalogPort8.Value;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// The port fields are assigned only here, so this must run before any getter is called
        /// through its node.
        /// </summary>
        public override void Configure()
        {
            m_AnalogPort1 = RefComponentManager.GetComponent<AnalogPort>("AnalogIn1");
            m_AnalogPort2 = RefComponentManager.GetComponent<AnalogPort>("AnalogIn2");
            m_AnalogPort3 = RefComponentManager.GetComponent<AnalogPort>("AnalogIn3");
            m_AnalogPort4 = RefComponentManager.GetComponent<AnalogPort>("AnalogIn4");
            m_AnalogPort5 = RefComponentManager.GetComponent<AnalogPort>("AnalogIn5");
            m_AnalogPort6 = RefComponentManager.GetComponent<AnalogPort>("AnalogIn6");
            m_AnalogPort7 = RefComponentManager.GetComponent<AnalogPort>("AnalogIn7");
            
            m_AnalogPort8 = RefComponentManager.GetComponent<AnalogPort>("AnalogIn8");
      

            // The category is created only if at least one port resolved, so a machine without
            // analog inputs gets no empty category.
            if (m_AnalogPort1 != null ||
            m_AnalogPort2 != null ||
            m_AnalogPort3 != null ||
            m_AnalogPort4 != null ||
            m_AnalogPort5 != null ||
            m_AnalogPort6 != null ||
            m_AnalogPort7 != null ||
            m_AnalogPort8 != null
                )
            {
                ParameterCategoryNode pcn = MCRuntime.Instance.DataManager.Dynamic.Create(Name);

                // Each found port is configured before its node is registered, so the first read
                // through the node goes to a configured port. For example, if only AnalogIn1 and
                // AnalogIn3 exist, the category holds just the nodes AnalogIn1 and AnalogIn3.
                AnalogPort analogIn1 = m_AnalogPort1;
                if (analogIn1 != null)
                {
                    analogIn1.Configure();

                    pcn.CreateParamterNode<int>("AnalogIn1", GetAnalogIn1);
                }

                AnalogPort analogIn2 = m_AnalogPort2;
                if (analogIn2 != null)
                {
                    analogIn2.Configure();
                    pcn.CreateParamterNode<int>("AnalogIn2", GetAnalogIn2);
                }

                AnalogPort analogIn3 = m_AnalogPort3;
                if (analogIn3 != null)
                {
                    analogIn3.Configure();
                    pcn.CreateParamterNode<int>("AnalogIn3", GetAnalogIn3);
                }

                AnalogPort analogIn4 = m_AnalogPort4;
                if (analogIn4 != null)
                {
                    analogIn4.Configure();
                    pcn.CreateParamterNode<int>("AnalogIn4", GetAnalogIn4);
                }

                AnalogPort analogIn5 = m_AnalogPort5;
                if (analogIn5 != null)
                {
                    analogIn5.Configure();
                    pcn.CreateParamterNode<int>("AnalogIn5", GetAnalogIn5);
                }

                AnalogPort analogIn6 = m_AnalogPort6;
                if (analogIn6 != null)
                {
                    analogIn6.Configure();
                    pcn.CreateParamterNode<int>("AnalogIn6", GetAnalogIn6);
                }

                AnalogPort analogIn7 = m_AnalogPort7;
                if (analogIn7 != null)
                {
                    analogIn7.Configure();
                    pcn.CreateParamterNode<int>("AnalogIn7", GetAnalogIn7);
                }
                AnalogPort analogIn8 = m_AnalogPort8;
                if (analogIn8 != null)
                {
                    analogIn8.Configure();
                    pcn.CreateParamterNode<int>("AnalogIn8", GetAnalogIn8);
                }
            }
            
        }
    }
}
