/*
 * Keeps one public coordinate offset per kernel axis and exposes each one as a development-level
 * parameter that takes effect immediately. Reads and writes go through GetOffset and SetOffset,
 * which check the index with the owner. Each write raises OffsetChanged so listeners can pick up
 * the new offset.
 */
using System;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    public class PublicOffset : MCAbstractComponent<WorkcoorManager>, ICoorOffset, IMCReadInstruction
    {
        double[] publicOffset; // 公共坐标系偏移

        public event EventHandler<EventArgs> OffsetChanged;


        public override void Initialize()
        {
            // The array is sized from the axis count at Initialize time. GetOffset and SetOffset
            // must not be called before Initialize runs.
            int count = Owner.Owner.Axes.Length;
            publicOffset = new double[count];

            ParameterCategoryNode node = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            for (int i = 0; i < count; i++)
            {
                // A per-iteration copy is needed here. If the lambdas captured i directly, they
                // would all see its final value, count, and index past the end.
                int idx = i;
                AbstractAxis axis = Owner.Owner.Axes[idx];
                node.CreateParamterNode<double>("Offset" + axis.Description, ParameterUnit.Length,
                    () => GetOffset(idx), (d) => SetOffset(idx, d),
                    () => new ParameterProperty()
                    {
                        Name = Bravevia.MotionControl.Core.Properties.Resources.Parameter_PublicOffset_Name + axis.Description,
                        Desc = Bravevia.MotionControl.Core.Properties.Resources.Parameter_PublicOffset_Desc + axis.Description,
                        EffectTime = ParameterEffectTime.Now,
                        Level = ParameterLevel.Develop
                    });
            }

            base.Initialize();
        }

        public override void Configure()
        {
        }

        public double GetOffset(int index)
        {
            Owner.VerifyIndex(index);
            return publicOffset[index];
        }

        public void SetOffset(int index, double value)
        {
            Owner.VerifyIndex(index);
            // OffsetChanged is raised on every write, even when the value is unchanged.
            publicOffset[index] = value;
            RaiseOffsetChanged();
        }

        /// <summary>
        /// 指令处理：公共偏移由参数设定，没有指令改变它
        /// </summary>
        public bool Process(IntPtr commandPtr)
        {
            return true;
        }

        protected void RaiseOffsetChanged()
        {
            // The handler is copied first, so a subscriber removed between the check and the call
            // cannot cause a null invocation.
            var handler = OffsetChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

    }
}
