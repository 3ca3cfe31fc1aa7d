/*
 * Maps an application parameter node to a PLC integer in both directions. The getter reads the
 * node on each access and scales double values by Factor; the setter converts PLC values back to
 * the node's own type and writes them either queued through BeginCall or immediately, depending on
 * IsSynchronous. Initialize records the node's value type, which the getter needs to scale
 * doubles.
 */
using System;
using Bravevia.MotionControl.Core;
using Bravevia.MotionControl;
using Bravevia.Utility;

namespace GuttaPlcManager
{
    public class MapParameterItem : MapItem
    {
        private IParameterNode parameterNode;
        private int cache;
        private Type typeCache;

        public MapParameterItem ()
        {
            // Writes are queued through BeginCall unless configured otherwise.
            IsSynchronous = true;
        }

        public string Path { get; set; }

        public double Factor { get; set; }

        public bool IsSynchronous { get; set; }

        /// <summary>
        /// Resolved from Path on first use and cached once found.
        /// </summary>
        public IParameterNode ParameterNode
        {
            get
            {
                if (parameterNode == null && !string.IsNullOrWhiteSpace (Path)) {
                    parameterNode = MCRuntime.Instance.DataManager.GetParaemterNode (Path);
                }

                return parameterNode;
            }
        }

        public override int Value
        {
            get
            {
                var pn = ParameterNode;
                if (pn == null) {
                    return cache = 0;
                }

                // Until typeCache is set, values go through Convert.ChangeType instead of being
                // scaled.
                if (typeCache == typeof (double)) {
                    var d = (double)pn.Value;
                    return cache = (int)(d * Factor);
                } else {
                    return cache = (int)Convert.ChangeType (pn.Value, typeof (int));
                }
            }
            set
            {
                var cache = this.cache;
                var currentValue = Value;
                var pn = ParameterNode;
                // A write is skipped when it equals the last or the current reading, so an
                // unchanged PLC value causes no write.
                if (pn == null || cache == value || currentValue == value) {
                    return;
                }

                if (typeCache == null) {
                    typeCache = pn.Value.GetType ();
                }

                Action<int> func = (v) =>
                {
                    if (pn.Value is Enum) {
                        pn.Value = Enum.ToObject (typeCache, value);
                    } else if (typeCache == typeof (double)) {
                        // Doubles are divided by Factor, e.g. PLC value 1500 with Factor 1000
                        // stores 1.5.
                        double dv = value;
                        pn.Value = dv / Factor;
                    } else {
                        pn.Value = Convert.ChangeType (value, typeCache);
                    }
                };

                if (IsSynchronous) {
                    MCRuntime.Instance.Application.BeginCall (func, value);
                } else {
                    func (value);
                }
            }
        }

        public override void Initialize ()
        {
            var pn = ParameterNode;
            // A missing node or null value returns early, leaving the item invalid from the base
            // constructor.
            if (pn == null || pn.Value == null) {
                return;
            }

            IsInvalid = (pn == null);
            typeCache = pn.Value.GetType ();
        }
    }
}
