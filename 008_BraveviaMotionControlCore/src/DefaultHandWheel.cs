/*
 * A hand wheel whose site and multiplier selectors are plain bit inputs. Build reads the input
 * port names from the Sites and Multipliers XML sections, Initialize exposes each port's index as
 * a parameter and fetches the Counter that AbstractHandWheel.Configure needs, and at run time
 * CurrentSite and CurrentMultiplier scan those inputs through the owner's BitPortManager. List
 * order is the index order used throughout.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 表示默认的手摇管理器
    /// </summary>
    public class DefaultHandWheel : AbstractHandWheel
    {
        /// <summary>
        /// Each entry is (BitPort name, Description) in XML order; the list position is the site
        /// index used by GetSiteValue and CurrentSite, and multipliersName works the same way for
        /// multipliers.
        /// </summary>
        private System.Collections.Generic.List<Tuple<string, string>> sitesName = new List<Tuple<string, string>>();
        private System.Collections.Generic.List<Tuple<string, string>> multipliersName = new List<Tuple<string, string>>();

        public DefaultHandWheel()
            : base(string.Empty)
        {
        }
        /// <summary>
        /// Any exception, such as a missing attribute or an unexpected child node, is appended to
        /// buildError and makes Build return false; entries read before the failure stay in the
        /// lists.
        /// </summary>
        public override bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                buildError = string.Empty;
                XmlElement element = addInType.Element;
                for (int i = 0; i < element.ChildNodes.Count; i++)
                {
                    // Comment or text child nodes are skipped.
                    XmlElement item = element.ChildNodes[i] as XmlElement;
                    if (item == null)
                        continue;
                    // Only these two section names are read; other element children are ignored.
                    if (item.Name == "Sites" || item.Name == "Multipliers")
                    {
                        ReadRefBitPorts(item);
                    }
                }
                return base.Build(addInType, ref buildError);
            }
            catch (Exception ex)
            {
                buildError = buildError + ex.Message;
            }
            return false;
        }
        /// <summary>
        /// Every child must be a RefBitPort element, so even an XML comment node (named #comment)
        /// throws. Elements from any section other than Sites are stored as multipliers.
        /// </summary>
        private void ReadRefBitPorts(XmlElement element)
        {
            for (int j = 0; j < element.ChildNodes.Count; j++)
            {
                XmlNode refBitPortNode = element.ChildNodes[j];
                if (refBitPortNode.Name != "RefBitPort")
                {
                    throw new InvalidOperationException(Properties.Resources.Exception_InvalidNode);
                }
                string portName = refBitPortNode.Attributes["BitPort"].Value;
                string portDes = refBitPortNode.Attributes["Description"].Value;
                if (element.Name == "Sites")
                {
                    this.sitesName.Add(new Tuple<string, string>(portName, portDes));
                }
                else
                {
                    this.multipliersName.Add(new Tuple<string, string>(portName, portDes));
                }
            }
        }

        public override void Initialize()
        {
            ParameterCategoryNode node = MCRuntime.Instance.DataManager.Parameter.Create(this.Name);
            for (int i = 0; i < sitesName.Count; i++)
            {
                // The copy is needed because a for loop shares one variable across iterations;
                // capturing i directly would make every getter read i == Count and index past the
                // end of the list.
                int temp = i;
                node.CreateParamterNode<int>("HandWheelSite" + sitesName[temp].Item2,ParameterUnit.None,()=>GetInPortIndex(sitesName[temp].Item1));
            }
            for (int i = 0; i < multipliersName.Count; i++)
            {
                int temp = i;
                node.CreateParamterNode<int>("HandWheelX" + multipliersName[temp].Item2, ParameterUnit.None, () => GetInPortIndex(multipliersName[temp].Item1));
            }
            base.Initialize();
            // Counter is fetched after base.Initialize and must be present before Configure, which
            // calls Counter.Configure.
            Counter = RefComponentManager.GetComponent<Counter>("Counter", false);
        }
        public int SitesCount
        {
            get { return this.sitesName.Count; }
        }
        public bool GetSiteValue(int siteIndex)
        {
            if (siteIndex >= this.sitesName.Count || siteIndex < 0)
            {
                throw new InvalidOperationException(Properties.Resources.Exception_SiteIndexOutOfRange);
            }
            return GetInPortValue(this.sitesName[siteIndex].Item1);
        }

        protected bool GetInPortValue(string name)
        {
            var refPort = Owner.BitPortManager.GetBitPort(name);
            if (refPort == null)
            {
                return false;
            }
            else
            {
                return refPort.Value;
            }
        }
        /// <summary>
        /// A missing port yields 0, which cannot be told apart from a port whose index is 0;
        /// GetInPortValue likewise reports a missing port as false.
        /// </summary>
        protected int GetInPortIndex(string name)
        {
            var refPort = Owner.BitPortManager.GetBitPort(name);
            if (refPort == null)
            {
                return 0;
            }
            else
            {
                return refPort.Index;
            }
        }

        public int MultipliersCount
        {
            get { return this.multipliersName.Count; }
        }
        public bool GetMultiplierValue(int multiplierIndex)
        {
            if (multiplierIndex >= this.multipliersName.Count || multiplierIndex < 0)
            {
                throw new InvalidOperationException(Properties.Resources.Exception_MultiplierIndexOutOfRange);
            }
            return GetInPortValue(multipliersName[multiplierIndex].Item1);
        }
        /// <summary>
        /// Returns the lowest index whose input is on, or -1 when none is on or no sites exist;
        /// e.g. inputs [off, on, on] give 1.
        /// </summary>
        public int CurrentSite
        {
            get
            {
                for (int i = 0; i < SitesCount; i++)
                {
                    if (GetSiteValue(i))
                    {
                        return i;
                    }
                }
                return -1;
            }
        }
        public int CurrentMultiplier
        {
            get
            {
                for (int i = 0; i < this.MultipliersCount; i++)
                {
                    if (this.GetMultiplierValue(i))
                    {
                        return i;
                    }
                }
                return -1;
            }
        }
    }
}
