/*
 * Command that jogs one axis by a set distance through the JiggleMotion component at
 * /Kernel0/Channel0. Initialize looks up the component and subscribes to its channel's state
 * changes, which queue a CanExecute requery through the application's BeginCall. Execute parses an
 * axis/direction_distance parameter and starts the move.
 */
using System;
using System.Linq;


using Bravevia.MotionControl.Core;


namespace Bravevia.Motion.IDE
{
    public class JiggleCommand : CommandBase
    {
        /// <summary>
        /// Null until Initialize runs and stays null in designer mode, which is why CanExecute
        /// checks it first.
        /// </summary>
        protected JiggleMotion jiggleMotion;
        /// <summary>
        /// 任务初始化
        /// </summary>
        protected override void Initialize()
        {
            //解决在设计器下报错问题
            if (MCRuntime.IsDesignerMode)
            {
                return;
            }
            this.jiggleMotion = MCRuntime.Instance.GetComponent<JiggleMotion>("/Kernel0/Channel0/JiggleMotion0");
            this.jiggleMotion.Owner.StateChanged += this.OnChannelStateChanged;
            //调用基类初始化方法
            base.Initialize();
        }

        private void OnChannelStateChanged(object sender, ChannelStateChangeEventArgs e)
        {
            // The requery is queued through the application's BeginCall rather than raised inside
            // the state-change handler.
            MCRuntime.Instance.Application.BeginCall(new Action(this.OnRaiseCanExecuteChanged), null);
        }

        public override bool CanExecute(object parameter)
        {
            // Executable only when the component and its channel exist, the channel reports
            // running and no jog is in progress.
            return
                this.jiggleMotion != null &&
                this.jiggleMotion.Owner != null &&
                this.jiggleMotion.Owner.ChannelState.IsRunning() &&
                !this.jiggleMotion.IsBusy;
        }

        public override void Execute(object parameter)
        {
            string jogParameters = parameter as string;  //1/1_0.1
            if (!string.IsNullOrWhiteSpace(jogParameters))
            {
                // Example: "1/1_0.1" splits into id 1, direction 1 and distance 0.1; any split
                // that does not give exactly three parts is ignored without error.
                string[] jog = jogParameters.Split('/', '_', ',');
                if (jog.Count() == 3)
                {
                    // int.Parse and double.Parse throw on text that is not a number; the distance
                    // is read with the invariant culture, so '.' is the decimal separator.
                    int id = int.Parse(jog[0]);
                    int dir = int.Parse(jog[1]);
                    // Any direction other than 1 or -1 stays Undefined and is passed on as such.
                    Direction direction = Direction.Undefined;
                    if (dir == 1)
                    {
                        direction = Direction.Positive;
                    }
                    if (dir == -1)
                    {
                        direction = Direction.Negative;
                    }
                    // The distance is set before RunAxis so that the move uses it.
                    this.jiggleMotion.Distance = double.Parse(jog[2], System.Globalization.CultureInfo.InvariantCulture);
                    this.jiggleMotion.RunAxis(direction, id);
                }
            }
        }
    }
}
