/*
 * Holds the map items parsed from a Maps XML element and exchanges their values with the PLC I/O
 * block. Build creates the items, and Configure attaches them to the owning PlcManager and
 * initializes them. ScanBefore writes each valid item's Value into its PlcPort, and ScanAfter
 * assigns the port's value back to Value, which triggers each item's own write logic. IoBlock must
 * be set by PlcManager before either scan method runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravevia.MotionControl.Core;
using Bravevia.MotionControl;
using System.Xml;
using Bravevia.Utility;
using Bravevia.Motion.PLC;

namespace GuttaPlcManager
{
    public class MapPlcManager : MCAbstractComponent<PlcManager>, IPlcScan
    {
        /// <summary>
        /// Items keep the XML order, which is also the order values are transferred.
        /// </summary>
        private List<MapItem> maps = new List<MapItem> ();

        /// <summary>
        /// A missing Maps element throws and makes Build return false.
        /// </summary>
        public override bool Build (IAddInType addInType, ref string buildError)
        {
            try {
                var element = addInType.Element;
                Map (element.SelectNodes ("Maps"));
                return base.Build (addInType, ref buildError);
            } catch (Exception) {
                return false;
            }
        }

        public override void Configure ()
        {
            // Manager is assigned here because MapCommand entries are created without it, and
            // MapIOItem needs it to resolve its port.
            foreach (var map in maps) {
                map.Manager = Owner;
                map.Initialize ();
            }
            IsConfigured = true;
        }

        /// <summary>
        /// Unknown element names are skipped, whereas the command and message lists stop at the
        /// first unknown name.
        /// </summary>
        protected virtual void Map (XmlNodeList mapList)
        {
            var mPs = mapList[0].ChildNodes;
            for (int i = mPs.Count, j = 0; j < i; j++) {
                XmlElement m = mPs[j] as XmlElement;
                if (m == null) {
                    continue;
                }

                if (m.Name == "MapIO") {
                    GenerateMapIo (m);
                } else if (m.Name == "MapParameter") {
                    GenerateMapParameter (m);
                } else if (m.Name == "MapCommand") {
                    GenerateMapCommand (m);
                }
            }
        }

        private void GenerateMapIo (XmlElement item)
        {
            // Any exception while building the entry drops it silently.
            try {
                var port = item.GetAttribute ("Port");
                var plc = item.GetAttribute ("Plc");
                maps.Add (new MapIOItem () { Manager = Owner, Port = port, Plc = plc, PlcPort = PlcPort.Parse (plc) });
            } catch (Exception) {
            }
        }

        private void GenerateMapParameter (XmlElement item)
        {
            try {
                var constValue = item.GetAttribute ("Value");
                var path = item.GetAttribute ("Path");
                var plc = item.GetAttribute ("Plc");
                var factor = item.GetAttribute ("Factor");
                var mode = item.GetAttribute ("Mode");
                var sysAsync = item.GetAttribute ("IsSynchronous");
                // IsSynchronous defaults to true when absent; an unparsable value throws and drops
                // the entry.
                var async = (string.IsNullOrWhiteSpace (sysAsync) == true || bool.Parse (sysAsync) == true) ? true : false;
                // A Value attribute makes a constant item, Mode IN makes a read-only item from
                // Path, and anything else makes a two-way parameter item; Factor defaults to 1000.
                if (!string.IsNullOrEmpty (constValue)) {
                    maps.Add (new MapConstParameterItem () { Manager = Owner, RawValue = constValue, Plc = plc, Factor = string.IsNullOrEmpty (factor) ? 1000 : double.Parse (factor), PlcPort = PlcPort.Parse (plc) });
                } else if (mode == "IN") {
                    maps.Add (new MapConstParameterItem () { Manager = Owner, RawValue = path, Plc = plc, Factor = string.IsNullOrEmpty (factor) ? 1000 : double.Parse (factor), PlcPort = PlcPort.Parse (plc) });
                } else {
                    maps.Add (new MapParameterItem () { Manager = Owner, Path = path, IsSynchronous = async, Plc = plc, Factor = string.IsNullOrEmpty (factor) ? 1000 : double.Parse (factor), PlcPort = PlcPort.Parse (plc) });
                }
            } catch (Exception) {
            }
        }

        /// <summary>
        /// This builder has no try, so a bad entry throws out of Map and makes the whole Build
        /// fail.
        /// </summary>
        private void GenerateMapCommand (XmlElement item)
        {
            var plc = item.GetAttribute ("Plc");
            var name = item.GetAttribute ("Name");
            var indexToParameter = item.GetAttribute ("IsIndexToParameter");
            var clientParam = !string.IsNullOrWhiteSpace (indexToParameter) && bool.Parse (indexToParameter);
            if (item.ChildNodes.Count > 0) {
                var mc = new MapCommandItem ();
                mc.CommandName = name;
                mc.IsValidParameter = true;
                mc.IsIndexToParameter = clientParam;
                mc.Plc = plc;
                mc.PlcPort = PlcPort.Parse (plc);
                var parameters = item.ChildNodes;
                for (int i = parameters.Count, j = 0; j < i; j++) {
                    var pm = parameters[j] as XmlElement;
                    if (pm == null) {
                        continue;
                    }

                    if (pm.Name == "Int") {
                        mc.ParameterValue.Add (int.Parse (pm.InnerText));
                    } else if (pm.Name == "Double") {
                        mc.ParameterValue.Add (double.Parse (pm.InnerText));
                    } else if (pm.Name == "string") {
                        mc.ParameterValue.Add (pm.InnerText);
                    }
                }
                maps.Add (mc);
            } else {
                // Without children the command receives a null parameter.
                maps.Add (new MapCommandItem () { CommandName = name, IsValidParameter = false, IsIndexToParameter = clientParam, Plc = plc, PlcPort = PlcPort.Parse (plc) });
            }
        }

        public unsafe IntPtr IoBlock { get; set; }

        public unsafe void ScanBefore ()
        {
            // IoBlock must hold the block pointer that PlcManager.Configure hands out.
            IO_BLOCK* io = (IO_BLOCK*)IoBlock.ToPointer ();

            foreach (var map in maps) {
                if (map.IsInvalid) {
                    continue;
                }

                io->SetResourceValue (map.PlcPort, map.Value);
            }
        }

        public unsafe void ScanAfter ()
        {
            IO_BLOCK* io = (IO_BLOCK*)IoBlock.ToPointer ();

            foreach (var map in maps) {
                if (map.IsInvalid) {
                    continue;
                }

                // Assigning Value runs each item's write logic: a bit write, a parameter update or
                // a command execution.
                map.Value = io->GetResourceValue (map.PlcPort);
            }
        }
    }
}
