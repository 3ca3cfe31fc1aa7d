/*
 * Sets the work coordinates of the current work coordinate system to zero for each axis of its
 * owning channel, except the axes listed in the ExcludeAxes attribute. Build parses the
 * comma-separated axis indexes once. CanExecute adds an idle-channel check to the base test.
 * Execute sends one array to SetWorkcoor with the current WorkcoorType.
 */
using System;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;

namespace NcEditor
{
    public class CClearWorkCoorZeroCommand : GWorkcoorCommandAbstract
    {
        #region member variable
        /// <summary>
        /// Axis indexes to leave out. It stays null when ExcludeAxes is absent or no entry parses,
        /// and Execute then excludes nothing.
        /// </summary>
        protected int[] m_nExcludeAxes;

        #endregion

        #region override
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            String strTemp = addInType_.Element.GetAttribute("ExcludeAxes");

            string[] strArray = strTemp.Split(',');
            for (int i = 0; i < strArray.Length; i++)
            {
                string str = strArray[i];
                int axis = -1;
                if (Int32.TryParse(str, out axis))
                {
                    Array.Resize(ref m_nExcludeAxes, i + 1);
                    m_nExcludeAxes[i] = axis;
                }
            }
            return base.Build(addInType_, ref buildError_);
        }

        /// <summary>
        /// 工件坐标系所在通道空闲时可以清零
        /// </summary>
        public override bool CanExecute(Object parameter_)
        {
            return base.CanExecute(parameter_) && Coor.Owner.ChannelState == ChannelState.Idle;
        }

        /// <summary>
        /// 除 ExcludeAxes 外，各轴当前位置的工件坐标清零（当前工件坐标系）
        /// </summary>
        public override void Execute(Object parameter_)
        {
            double[] nWorkcoors = new double[Coor.Owner.Axes.Length];
            for (int i = 0; i < nWorkcoors.Length; i++)
            {
                // NaN marks an excluded axis. For example, 4 axes with ExcludeAxes "2" give [0, 0,
                // NaN, 0].
                nWorkcoors[i] = (m_nExcludeAxes != null && Array.IndexOf(m_nExcludeAxes, i) >= 0) ? double.NaN : 0;
            }
            Coor.SetWorkcoor(nWorkcoors, Coor.WorkcoorType);
        }
        #endregion
    }
}
