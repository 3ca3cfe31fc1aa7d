/*
 * Runs application commands in response to PLC messages of kind 2, as configured under a Commands
 * XML element. Build parses each Command entry into an InternalMsgCommand with its index, command
 * name, optional bit port name and parameters. Configure binds each named bit port to its command.
 * When a message arrives, value1 picks the entry whose Index matches and value2 is handed to its
 * Execute, queued through BeginCall; after each attempt the bound bit port is set back to false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravevia.MotionControl.Core;
using Bravevia.MotionControl;
using Bravevia.Utility;
using System.Xml;

namespace GuttaPlcManager
{
    /// <summary>
    /// PLC消息到命令的映射
    /// </summary>
    public class MapMsgCommandManager : MCAbstractComponent<PlcManager>, IPlcMsg
    {
        /// <summary>
        /// Searched in order, so with duplicate Index values the first entry wins.
        /// </summary>
        private List<InternalMsgCommand> commands = new List<InternalMsgCommand>();

        public override bool Build(IAddInType addInType, ref string buildError)
        {
            // Any exception, including a missing Commands element, makes Build return false
            // without calling the base.
            try {
                var element = addInType.Element;
                MsgCommand(element.SelectNodes("Commands"));
                return base.Build(addInType, ref buildError);
            } catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Only the first Commands element is read.
        /// </summary>
        protected virtual void MsgCommand(System.Xml.XmlNodeList msgList)
        {
            var msgs = msgList[0].ChildNodes;
            for (int i = msgs.Count, j = 0; j < i; j++)
            {
                // Each entry is parsed inside its own try, so a malformed one is skipped and
                // parsing continues with the next.
                try
                {
                    var item = msgs[j] as System.Xml.XmlElement;
                    // Non-element nodes such as comments and whitespace are skipped.
                    if (item == null)
                    {
                        continue;
                    }

                    // Parsing stops at the first element not named Command, so any entries after
                    // it are ignored.
                    if (item.Name != "Command")
                    {
                        break;
                    }

                    var cName = item.GetAttribute("Name");
                    var port = item.GetAttribute("BitPort");
                    // Index is required; a missing or non-numeric value throws and drops this
                    // entry.
                    var cIndex = int.Parse(item.GetAttribute("Index"));
                    var pIndexToParam = item.GetAttribute("IsIndexToParameter");
                    // IsIndexToParameter defaults to false when absent.
                    var clParam = !string.IsNullOrWhiteSpace(pIndexToParam) && bool.Parse(pIndexToParam);
                    // Child elements make an entry whose message value selects from its parameter
                    // list.
                    if (item.ChildNodes.Count > 0)
                    {
                        var lc = new InternalMsgCommand();
                        lc.BitPortName = port;
                        lc.CommandName = cName;
                        lc.IsValidParameter = true;
                        lc.Index = cIndex;
                        lc.IsIndexToParameter = clParam;
                        var parameters = item.ChildNodes;
                        for (int k = parameters.Count, e = 0; e < k; e++)
                        {
                            var pm = parameters[e] as System.Xml.XmlElement;
                            if (pm == null)
                            {
                                continue;
                            }

                            // Recognized child names are Int, Double and string; other children
                            // are ignored.
                            if (pm.Name == "Int")
                            {
                                lc.ParameterValue.Add(int.Parse(pm.InnerText));
                            }
                            else if (pm.Name == "Double")
                            {
                                lc.ParameterValue.Add(double.Parse(pm.InnerText));
                            }
                            else if (pm.Name == "string")
                            {
                                lc.ParameterValue.Add(pm.InnerText);
                            }
                        }
                        commands.Add(lc);
                    }
                    else
                    {
                        // Without children the command receives a null parameter.
                        commands.Add(new InternalMsgCommand() { BitPortName = port, CommandName = cName, Index = cIndex, IsValidParameter = false, IsIndexToParameter = clParam });
                    }
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// The cast requires each resolved command to implement IMCBitPortBindCommand.
        /// </summary>
        public override void Configure()
        {
            foreach (var mc in commands)
            {
                // Entries with no port name, an unknown port or an unresolved command are left
                // unbound.
                if (!string.IsNullOrWhiteSpace(mc.BitPortName))
                {
                    var bit = Owner.Owner.BitPortManager.GetBitPort(mc.BitPortName);
                    if (bit != null && mc.Command != null)
                    {
                        ((IMCBitPortBindCommand)mc.Command).BitPort = bit;
                    }
                }
            }
            IsConfigured = true;
        }

        /// <summary>
        /// Accepts message kind 2; PlcMessageManger takes kind 1.
        /// </summary>
        public bool Condition(int msg, int value1, int value2)
        {
            return msg == 2;
        }

        public void PlcMessage(int msg, int value1, int value2)
        {
            if (Condition(msg, value1, value2))
            {
                // Example: message (2, 5, 1) queues the entry with Index 5 using its second
                // parameter, or the value 1 itself when its list is empty.
                var cm = commands == null ? null : commands.FirstOrDefault(o => o.Index == value1);
                if (cm != null)
                {
                    MCRuntime.Instance.Application.BeginCall((System.Action)(() =>
                    {
                        cm.Execute(value2);
                    }));
                }
            }
        }

        /// <summary>
        /// Parsed form of one Command entry; the command is resolved by name on first use and
        /// cached once found.
        /// </summary>
        internal class InternalMsgCommand
        {
            public string BitPortName { get; set; }
            public string CommandName { get; set; }
            public int Index { get; set; }
            public bool IsValidParameter { get; set; }
            public bool IsIndexToParameter { get; set; }
            List<object> list;
            public List<object> ParameterValue
            {
                get
                {
                    if (list == null)
                    {
                        list = new List<object>();
                    }

                    return list;
                }
            }

            IMCCommand command;
            public IMCCommand Command
            {
                get
                {
                    if (command == null)
                    {
                        if (string.IsNullOrWhiteSpace(CommandName))
                        {
                            return null;
                        }
                        command = MCRuntime.Instance.DataManager.Commands.GetCommand(CommandName);
                    }

                    return command;
                }
            }

            public void Execute(int index)
            {
                object parameter = null;
                if (IsValidParameter)
                {
                    // An index outside a non-empty parameter list throws.
                    parameter = ParameterValue.Count > 0 ? ParameterValue[index] : index;
                }

                // An unresolved command makes the call return without running anything.
                if (Command == null)
                {
                    return;
                }

                if (Command.CanExecute(parameter))
                {
                    Command.Execute(parameter);
                }

                // The bound bit port is cleared after each attempt, whether or not the command
                // ran; the cast throws for a command not implementing IMCBitPortBindCommand.
                if (((IMCBitPortBindCommand)Command).BitPort != null)
                {
                    ((IMCBitPortBindCommand)Command).BitPort.Value = false;
                }
            }
        }
    }
}
