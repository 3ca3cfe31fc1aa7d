/*
 * Defines mapping items that each tie one PLC resource port to an application-side integer: a bit
 * port, a command trigger, or a constant or parameter-derived number. MapPlcManager, further down,
 * writes each valid item's Value into the PLC I/O block in ScanBefore and assigns Value from the
 * block in ScanAfter. Each subclass's setter decides whether an incoming PLC value is acted on.
 * Initialize resolves the backing port, command or parameter node and sets IsInvalid from the
 * result, so MapIOItem needs Manager set first. The PlcMessage struct describes one configured log
 * entry and writes a PLC-reported code into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravevia.MotionControl.Core;
using Bravevia.MotionControl;
using Bravevia.Motion.PLC;
using Bravevia.Utility;

namespace GuttaPlcManager
{
    /// <summary>
    /// 映射项的基类
    /// </summary>
    public abstract class MapItem : IMCInitialize
    {
        /// <summary>
        /// Items start invalid with an empty port, so scans skip them until Initialize marks them
        /// usable.
        /// </summary>
        public MapItem ()
        {
            PlcPort = PlcPort.Empty;
            IsInvalid = true;
        }

        public bool IsInvalid { get; set; }

        public string Plc { get; set; }

        public PlcPort PlcPort { get; set; }

        public PlcManager Manager { get; set; }

        /// <summary>
        /// The base implementation just stores whatever was assigned; subclasses replace it with
        /// live reads and writes.
        /// </summary>
        public virtual int Value { get; set; }

        public abstract void Initialize ();
    }

    /// <summary>
    /// Maps one bit port to 0 or 1; when the port supports preparation, reads and writes go through
    /// the preparation set instead of the raw bit.
    /// </summary>
    public class MapIOItem : MapItem
    {
        public MapIOItem ()
        {
        }

        public override int Value
        {
            get
            {
                // Every read refreshes cacheValue, which the setter compares against to detect
                // changes made since the last read.
                var pi = BitPort;
                var pps = BitPortPreparation;
                if (pi == null) {
                    return cacheValue = 0;
                }

                var value = false;
                // With preparation enabled the prepared value is reported instead of the live bit.
                if (pps != null && pps.EnablePreparation) {
                    value = pps.PreparationValue;
                } else {
                    value = pi.Value;
                }

                return cacheValue = value ? 1 : 0;
            }
            set
            {
                var pi = BitPort;
                var pps = BitPortPreparation;
                var val = value != 0;
                // Reading Value here overwrites cacheValue, so the earlier cached reading is kept
                // locally first; if it differs from the fresh reading the bit changed since the
                // last read and the PLC write is dropped. Example: last read 0, bit now 1, PLC
                // writes 0: nothing is written this time.
                var cacheValue = this.cacheValue;
                var currentValue = Value;
                if (cacheValue != currentValue) {
                    return;
                }

                if (pi == null) {
                    return;
                }

                // With preparation enabled the requested value is stored as ActualValue rather
                // than written to the bit; both branches below leave ActualValue equal to the
                // request.
                if (pps != null && pps.EnablePreparation) {
                    if (pps.PreparationValue != val) {
                        pps.ActualValue = val;
                    }

                    if (pps.ActualValue == val) {
                        return;
                    } else {
                        pps.ActualValue = val;
                    }
                } else {
                    // Writes to the raw bit are skipped when the request already matches the
                    // cached or current reading, so an unchanged value causes no write.
                    if (cacheValue == value || currentValue == value) {
                        return;
                    }

                    pi.Value = val;
                }
            }
        }

        public string Port { get; set; }

        internal IMCBitPort BitPort { get; set; }
        internal IBitPortPreparationSet BitPortPreparation { get; set; }
        private int cacheValue;

        /// <summary>
        /// A blank Port or a missing Manager leaves the port unresolved and the item invalid.
        /// </summary>
        public override void Initialize ()
        {
            IMCBitPort pi = null;
            IBitPortPreparationSet pps = null;
            if (!string.IsNullOrWhiteSpace (Port) && Manager != null) {
                pi = Manager.Owner.BitPortManager.GetBitPort (Port);
            }

            IsInvalid = pi == null;

            if (pi != null) {
                pps = pi as IBitPortPreparationSet;
            }

            // Preparation is switched on for every port that supports it, which routes Value
            // through the preparation set from now on.
            if (pps != null) {
                pps.EnablePreparation = true;
            }

            BitPort = pi;
            BitPortPreparation = pps;
        }
    }

    /// <summary>
    /// Describes one configured PLC message; Source is the log source key, with the Token appended
    /// after a dot when one is set.
    /// </summary>
    public struct PlcMessage
    {
        public int Id { get; set; }
        public LogState State { get; set; }
        public LogLevel Level { get; set; }
        public LogAppearLevel Appear { get; set; }
        public string Token { get; set; }
        public string Message { get; set; }
        public string Source { get { return "m.plc.message" + (string.IsNullOrWhiteSpace (Token) ? string.Empty : "." + Token); } }

        /// <summary>
        /// The code is put into the message only when the text holds a "{0}" placeholder. Any
        /// Appear value other than None, Show or Box writes nothing.
        /// </summary>
        public void WriteLog (int code)
        {
            var msg = Message;
            if (msg.Contains ("{0}")) {
                // Example: Message "Axis {0} alarm" with code 3 becomes "Axis 3 alarm".
                msg = string.Format (msg, code);
            }

            if (Appear == LogAppearLevel.None) {
                // Event entries are logged as events; every other State is logged as a status,
                // with the boolean argument true only for StatusIn.
                if (State == LogState.Event) {
                    Log.LogEvent (Source, Level, msg);
                } else {
                    Log.LogStatus (Source, Level, State == LogState.StatusIn, msg);
                }
            } else if (Appear == LogAppearLevel.Show) {
                if (State == LogState.Event) {
                    Log.ShowEvent (Source, Level, msg);
                } else {
                    Log.ShowStatus (Source, Level, State == LogState.StatusIn, msg);
                }
            } else if (Appear == LogAppearLevel.Box) {
                if (State == LogState.Event) {
                    Log.BoxEvent (Source, Level, msg);
                } else {
                    Log.BoxStatus (Source, Level, State == LogState.StatusIn, msg);
                }
            }
        }
    }

    /// <summary>
    /// Triggers an application command when the PLC changes the mapped value; the new value serves
    /// as an index into ParameterValue or as the parameter itself.
    /// </summary>
    public class MapCommandItem : MapItem
    {
        public MapCommandItem ()
        {
            Size = 0;
        }

        public string CommandName { get; set; }

        public override void Initialize ()
        {
            var cmd = Command;
            // Resolving Command here also caches it; a blank or unknown name leaves the item
            // invalid.
            IsInvalid = cmd == null;
        }

        public bool IsValidParameter { get; set; }
        public bool IsIndexToParameter { get; set; }

        public int Size { get; set; }

        public override int Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                // Only a change from the stored value triggers a run: the value is stored at once
                // while execution is queued through BeginCall. Example: PLC writes 0, 2, 2
                // starting from 0: one execution with 2.
                if (base.Value != value) {
                    MCRuntime.Instance.Application.BeginCall ((Action)(() =>
                    {
                        Execute (value);
                    }));

                    base.Value = value;
                }
            }
        }

        List<object> list;
        public List<object> ParameterValue
        {
            get
            {
                if (list == null) {
                    list = new List<object> ();
                }

                return list;
            }
        }

        IMCCommand command;
        public IMCCommand Command
        {
            get
            {
                // Looked up by name on first use and cached once found; a null lookup is retried
                // on later reads.
                if (command == null) {
                    if (string.IsNullOrWhiteSpace (CommandName)) {
                        return null;
                    }
                    command = MCRuntime.Instance.DataManager.Commands.GetCommand (CommandName);
                }

                return command;
            }
        }

        /// <summary>
        /// Invalid items do nothing.
        /// </summary>
        public void Execute (int index)
        {
            if (IsInvalid) {
                return;
            }

            object parameter = null;
            // With parameters configured, index selects one of them and an index outside the list
            // throws; with an empty list the index itself is passed; when IsValidParameter is
            // false the parameter is null.
            if (IsValidParameter) {
                if (ParameterValue.Count > 0) {
                    parameter = ParameterValue[index];
                } else {
                    parameter = index;
                }
            }

            // The command runs only if it reports it can execute with that parameter.
            if (Command.CanExecute (parameter)) {
                Command.Execute (parameter);
            }
        }
    }

    /// <summary>
    /// Supplies a read-only number to the PLC: either a literal parsed from RawValue or a parameter
    /// node read on each access.
    /// </summary>
    public class MapConstParameterItem : MapItem
    {
        private int value;
        private Type typeCache;
        private IParameterNode parameterNode;

        public MapConstParameterItem ()
        {
        }

        public string RawValue = "";
        /// <summary>
        /// Scale for fractional literals and double parameters: with 1000, 1.5 becomes 1500.
        /// </summary>
        public double Factor = 1000;

        public override int Value
        {
            get
            {
                // The node is re-read on every get; doubles are multiplied by Factor and
                // truncated, other types are converted to int.
                if (parameterNode != null && typeCache != null) {
                    if (typeCache == typeof (double)) {
                        this.value = (int)((double)parameterNode.Value * Factor);
                    } else {
                        this.value = (int)Convert.ChangeType (parameterNode.Value, typeof (int));
                    }
                }
                return value;
            }
            // Values assigned after a scan are discarded, so the configured value is what the PLC
            // keeps receiving.
            set
            {
            }
        }

        public override void Initialize ()
        {
            // Blank text returns early and leaves the item invalid.
            var content = RawValue.Trim ();
            if (content.Length <= 0) {
                return;
            }

            // A leading digit means a literal: without a dot it is parsed as int, with one it is
            // scaled, e.g. "2.5" with Factor 1000 gives 2500; any other text is treated as a
            // parameter path.
            if (content[0] >= '0' && content[0] <= '9') {
                if (content.IndexOf ('.') < 0) {
                    value = int.Parse (content);
                } else {
                    value = (int)(double.Parse (content) * Factor);
                }
            } else {
                parameterNode = MCRuntime.Instance.DataManager.GetParaemterNode (content);
                // A missing node or null value leaves typeCache null, and the getter then returns
                // the stored value, which starts at 0.
                if (parameterNode != null && parameterNode.Value != null) {
                    typeCache = parameterNode.Value.GetType ();
                }
            }
            // The item becomes valid here even when no parameter node was found.
            IsInvalid = false;
        }
    }
}
