/*
 * Ties a continuous positive move of axis 0 to an input bit. When the bit reads on, the inherited
 * IncreaseMotion is entered and run; when it reads off, leaving begins. BitPort is resolved lazily
 * from a named port and falls back to the manager's default input port. Configure subscribes to it
 * before the base configuration.
 */
using System;
using System.Collections.Generic;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    public class RotaryAxisMotion : IncreaseMotion
    {
        private IInBitPort bitPort;

        protected Direction direction;

        public IInBitPort BitPort
        {
            get
            {
                if (bitPort == null)
                {
                    var port = RefBitPortManager.GetBitPort("RotaryAxisPort");
                    if (port == null)
                    {
                        port = Owner.Owner.BitPortManager.DefaultInBitPort;
                    }
                    // If the port is not an IInBitPort, the as-cast leaves the field null and the
                    // getter looks the port up again on the next read.
                    this.bitPort = port as IInBitPort;
                }
                return bitPort;
            }
        }

        public override void Configure()
        {
            BitPort.ValueChanged += new EventHandler<BitStateChangedEventAgrs>(GetBitPortSignal);
            base.Configure();
        }

        public override void Initialize()
        {
            base.Initialize();
            // Runs after base.Initialize, which must already have registered a Velocity node. The
            // cast throws if ParameterNodes is not a Dictionary.
            var parameter = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            ((Dictionary<string, IParameterNode>)parameter.ParameterNodes)["Velocity"].ParameterProperty.Name = Properties.Resources.Parameter_RotaryVelocity_Name;
            ((Dictionary<string, IParameterNode>)parameter.ParameterNodes)["Velocity"].ParameterProperty.Desc = Properties.Resources.Parameter_RotaryVelocity_Desc;
        }

        public void GetBitPortSignal(object sender,BitStateChangedEventAgrs e)
        {
            // Reads the port's current value rather than the event's NewValue.
            if (bitPort.Value)
            {
                this.Enter();
                this.RunAxis(Direction.Positive, 0);
            }
            else
            {
                this.BeginLeave(true, null, null);
            }
         }
    }

    /// <summary>
    /// The setters are internal, so only code in this assembly fills these fields.
    /// </summary>
    public class BitStateChangedEventAgrs : EventArgs
    {
        public int Index { get; internal set; }

        public bool OldValue { get; internal set; }

        public bool NewValue { get; internal set; }
    }
}
