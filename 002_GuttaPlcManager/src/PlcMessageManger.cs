/*
 * Turns PLC messages of kind 1 into log entries configured under a Msgs XML element. Build parses
 * each Msg entry into a PlcMessage keyed by its Id. When a message arrives, value1 selects the
 * entry and value2 is the code written into its text, with the logging queued through BeginCall.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Bravevia.MotionControl.Core;
using System.Xml;
using Bravevia.Utility;

namespace GuttaPlcManager
{
    public class PlcMessageManger : MCAbstractComponent<PlcManager>, IPlcMsg
    {
        /// <summary>
        /// Keyed by message Id; a duplicate Id makes Add throw, so the later entry is dropped.
        /// </summary>
        private Dictionary<int, PlcMessage> plcMessages = new Dictionary<int, PlcMessage> ();

        public override bool Build (IAddInType addInType, ref string buildError)
        {
            try {
                var element = addInType.Element;
                Msg (element.SelectNodes ("Msgs"));
                return base.Build (addInType, ref buildError);
            } catch (Exception) {
                return false;
            }
        }

        protected virtual void Msg (System.Xml.XmlNodeList msgList)
        {
            var msgs = msgList[0].ChildNodes;
            for (int i = msgs.Count, j = 0; j < i; j++) {
                // Each entry is parsed inside its own try, so a malformed one is skipped and
                // parsing continues.
                try {
                    var item = msgs[j] as System.Xml.XmlElement;
                    if (item == null) {
                        continue;
                    }

                    if (item.Name != "Msg") {
                        // Parsing stops at the first element not named Msg.
                        break;
                    }

                    int id = int.Parse (item.GetAttribute ("Id"));
                    // State, Level and Appear must name enum members exactly, since Enum.Parse is
                    // case-sensitive here; otherwise the entry is skipped.
                    LogState state = (LogState)Enum.Parse (typeof (LogState), item.GetAttribute ("State"));
                    LogLevel level = (LogLevel)Enum.Parse (typeof (LogLevel), item.GetAttribute ("Level"));
                    LogAppearLevel appear = (LogAppearLevel)Enum.Parse (typeof (LogAppearLevel), item.GetAttribute ("Appear"));
                    var message = StringParser.Parse (item.GetAttribute ("Description"));
                    var token = item.GetAttribute ("Token");
                    plcMessages.Add (id, new PlcMessage () { Id = id, State = state, Level = level, Appear = appear, Token = token, Message = message });
                } catch (Exception) {
                }
            }
        }

        public override void Configure ()
        {
            IsConfigured = true;
        }

        public bool Condition (int msg, int value1, int value2)
        {
            return msg == 1;
        }

        public void PlcMessage (int msg, int value1, int value2)
        {
            if (Condition (msg, value1, value2)) {
                PlcMessage plc;
                // Unknown ids are ignored. Example: message (1, 12, 7) logs entry 12 with code 7.
                if (plcMessages.TryGetValue (value1, out plc)) {
                    MCRuntime.Instance.Application.BeginCall ((System.Action)(() =>
                    {
                        plc.WriteLog (value2);
                    }));
                }
            }
        }
    }
}
