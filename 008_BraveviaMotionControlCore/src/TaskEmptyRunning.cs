/*
 * Runs a task as a dry run by filtering the commands written to the FIFO. Build reads the filter
 * switches and the sync port names from XML, Configure resolves those names to ports, and
 * OnEntered publishes speed-filter values to state under the owning task's name. WriteFifo returns
 * true without calling the base for filtered port, delay, string and down-and-up commands, and it
 * sets the timeout of selected sync waits to zero. All other commands go to the base.
 */
using Bravevia.Utility;
using Bravevia.MotionControl.Core.Properties;
using System.Collections.Generic;
using System;
using System.Xml;

namespace Bravevia.MotionControl.Core
{
    public class TaskEmptyRunning : TaskReal
    {
        public TaskEmptyRunning() : this(string.Empty) { }
        /// <summary>
        /// Holds port names from SynBitPorts/SynBitPort elements; blank BitPort attributes are
        /// skipped.
        /// </summary>
        private List<string> sysBitPortDes = new List<string>();

        public TaskEmptyRunning(string name)
        {
            this.Name = name;
            FilterBitPorts = new List<IMCBitPort>();
            FilterSynBitPort = new List<IMCBitPort>();
        }

        public override string Description
        {
            get
            {
                return Resources.TaskState_EmptyRun;
            }
        }

        public string SpeedG00Filter { get; set; }
        public string SpeedGxxFilter { get; set; }
        public string SlowlyStartFilter { get; set; }


        public bool EnableDealyFilter { get; set; }

        public bool EnableBitPortFilter { get; set; }
        public bool EnableSynBitPortFilter {get; set; }

        public List<IMCBitPort> FilterBitPorts { get; private set; }

        public List<IMCBitPort> FilterSynBitPort { get; private set; }
        public bool EnableM801Filter { get; set; }
        public bool EnableSpindleFilter { get; set; }
        public override bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                // Registration is turned off before any attribute is read.
                RefBitPortManager.IsRegister = false;

                var element = addInType.Element;
                SpeedG00Filter = element.GetAttribute("SpeedG00Filter");
                SpeedGxxFilter = element.GetAttribute("SpeedGxxFilter");
                SlowlyStartFilter = element.GetAttribute("SlowlyStartFilter");
                var strDealyFilter = element.GetAttribute("EnableDealyFilter");
                var strBitPortFilter = element.GetAttribute("EnableBitPortFilter");
                var strSynPortFilter = element.GetAttribute("EnableSynBitPortFilter");
                var strM801Filter = element.GetAttribute("EnableM801Filter");
                var strSpindleFilter = element.GetAttribute("EnableSpindleFilter");
                // A missing or blank attribute means false, while text that is not a boolean
                // throws, which makes Build return false.
                this.EnableDealyFilter = !string.IsNullOrWhiteSpace(strDealyFilter) && bool.Parse(strDealyFilter);
                this.EnableBitPortFilter = !string.IsNullOrWhiteSpace(strBitPortFilter) && bool.Parse(strBitPortFilter);
                this.EnableSynBitPortFilter = !string.IsNullOrWhiteSpace(strSynPortFilter) && bool.Parse(strSynPortFilter);
                this.EnableM801Filter = !string.IsNullOrWhiteSpace(strM801Filter) && bool.Parse(strM801Filter);
                this.EnableSpindleFilter = !string.IsNullOrWhiteSpace(strSpindleFilter) && bool.Parse(strSpindleFilter);
                
                var nodeList = element.SelectNodes("SynBitPorts/SynBitPort");
                for (int i = 0; i < nodeList.Count; i++)
                {
                    var xmlElement = nodeList[i] as XmlElement;
                    if (xmlElement == null)
                    {
                        continue;
                    }
                    var des = xmlElement.GetAttribute("BitPort");
                    if (string.IsNullOrWhiteSpace(des))
                    {
                        continue;
                    }
                    sysBitPortDes.Add(des);
                }
                return base.Build(addInType, ref buildError);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override void Configure()
        {
            try
            {
                var dic = RefBitPortManager;
                // Every reference key that resolves to a port becomes a port-command filter.
                if (dic != null && dic.RefDataDictionary != null && dic.RefDataDictionary.Count > 0)
                {
                    var rf = dic.RefDataDictionary;
                    foreach (var str in rf)
                    {
                        IMCBitPort port = dic.GetBitPort(str.Key);
                        if (port != null)
                        {
                            this.FilterBitPorts.Add(port);
                        }
                    }
                }

                // Names are resolved through the kernel's BitPortManager, which matches KeyName
                // exactly.
                if (this.sysBitPortDes != null && this.sysBitPortDes.Count > 0 &&
                   this.Owner != null && this.Owner.Owner != null)
                {
                    foreach (var str in this.sysBitPortDes)
                    {
                        // A name that does not resolve adds null, and WriteFifo skips a null entry.
                        this.FilterSynBitPort.Add(this.Owner.Owner.BitPortManager.GetBitPort(str));
                    }
                }
                // Exceptions, including those from base.Configure, are swallowed, so a failure can
                // leave the filter lists partly filled.
                base.Configure();
            }
            catch (Exception)
            {

            }
        }
        
        protected override void OnEntered(object sender, EventArgs e)
        {
            var g00Filter = MCRuntime.Instance.DataManager.Parameter.GetParameterValue(this.SpeedG00Filter);
            var gxxFilter = MCRuntime.Instance.DataManager.Parameter.GetParameterValue(this.SpeedGxxFilter);
            // Publishing happens when either parameter is a double; the other value is written as
            // it is, even if it is null.
            if ((g00Filter != null && g00Filter.GetType().FullName == "System.Double") ||
                (gxxFilter != null && gxxFilter.GetType().FullName == "System.Double"))
            {
                var taskName = this.OwnerTask.Name;
                MCRuntime.Instance.DataManager.State.SetParameterValue(taskName + "_VelocityAssignmentFilter", 1);
                MCRuntime.Instance.DataManager.State.SetParameterValue(taskName + "_SpeedG00Filter", g00Filter);
                MCRuntime.Instance.DataManager.State.SetParameterValue(taskName + "_SpeedGxxFilter", gxxFilter);
                // Only the exact text "True" enables slow start, so "true" gives false.
                MCRuntime.Instance.DataManager.State.SetParameterValue(taskName + "_SlowlyStartFilter", (this.SlowlyStartFilter == "True" ? true : false));
                // The tick-count stamp records when these filter values were last published.
                MCRuntime.Instance.DataManager.State.SetParameterValue(taskName + "_SpeedFilterStamp", System.Environment.TickCount);
            }
            
            base.OnEntered(sender, e);
        }

        public unsafe override bool WriteFifo(IntPtr commandPtr)
        {
            var pointer = (CommandHeader*)commandPtr.ToPointer();
            //按位过滤
            if (pointer->CommandType == CommandType.Port &&
                this.EnableBitPortFilter)
            {
                CommandPort* portPointer = (CommandPort*)pointer;
                // An empty filter list drops every port command; otherwise only commands whose
                // PlcAddress matches a filter port's Index are dropped, and the rest go to the
                // base.
                if (this.FilterBitPorts.Count <= 0)
                    return true;
                foreach (var bitPort in this.FilterBitPorts)
                {
                    if (bitPort.Index == portPointer->PlcAddress)
                        return true;
                }
            }
            //延时过滤
            else if (pointer->CommandType == CommandType.Delay &&
                     this.EnableDealyFilter)
            {
                // Delay commands are dropped entirely when the delay filter is on.
                return true;
            }
            //沟通过滤
            if(pointer->CommandType == CommandType.SynNo && 
               this.EnableSynBitPortFilter)
            {
                CommandSyn* synPointer = (CommandSyn*)pointer;
                // Sync waits are not dropped: with no configured sync ports every wait's timeout
                // is zeroed, otherwise only the wait whose PlcAddress matches gets a zero timeout,
                // and the command still goes to the base.
                if (this.FilterSynBitPort.Count == 0)
                {
                    synPointer->TimeOut = 0;
                }
                else
                {
                    foreach (var port in FilterSynBitPort)
                    {
                        if (port != null && port.Index == synPointer->PlcAddress)
                        {
                            synPointer->TimeOut = 0;
                            break;
                        }
                    }
                }
            }

            if (pointer->CommandType == CommandType.String &&
                this.EnableM801Filter)
            {
                // String commands are dropped when EnableM801Filter is on.
                return true;
            }

            if (pointer->CommandType == CommandType.DownAndUp &&
                this.EnableSpindleFilter)
            {
                // Down-and-up commands are dropped when EnableSpindleFilter is on.
                return true;
            }
           
            return base.WriteFifo(commandPtr);
        }
    }
}
