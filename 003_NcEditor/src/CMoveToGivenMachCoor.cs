/*
 * Moves a Z-axis motion component to a fixed machine coordinate taken from the add-in element.
 * Build resolves the MotionPath component once and keeps MachCoor and Speed as text. Execute
 * parses them on each call through PunchStringParser.GetValue and passes them to MoveToFixPosM.
 */
using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;

namespace NcEditor
{
    public class CMoveToGivenMachCoor : CommandBase
    {
        #region member variable
        protected string m_strMachCoor;
        protected string m_strSpeed;
        protected IZMotion m_pZMotion;

        #endregion

        #region overwrite
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            {
                string strTemp = addInType_.Element.GetAttribute("MotionPath");
                if (strTemp.Length > 0)
                {
                    // When MotionPath is empty or no runtime exists at Build time, m_pZMotion
                    // stays null and CanExecute returns false until Build runs again.
                    IZMotion zMotion = (MCRuntime.Instance != null) ? (MCRuntime.Instance.GetComponent<IZMotion>(strTemp)) : null;
                    m_pZMotion = zMotion;
                }
                strTemp = addInType_.Element.GetAttribute("MachCoor");
                if (strTemp.Length > 0)
                {
                    m_strMachCoor = strTemp;
                }
                strTemp = addInType_.Element.GetAttribute("Speed");
                if (strTemp.Length > 0)
                {
                    m_strSpeed = strTemp;
                }
            }
            return base.Build(addInType_, ref buildError_);
        }

        /// <summary>
        /// 有 Z 轴运动和 MachCoor 时可以执行
        /// </summary>
        public override bool CanExecute(object parameter_)
        {
            return m_pZMotion != null && m_strMachCoor != null;
        }

        /// <summary>
        /// Z 轴移到机械坐标 MachCoor；数值可以是 #名称 参数，没给速度时用 Z 轴运动自己的速度
        /// </summary>
        public override void Execute(object parameter_)
        {
            // -1 is the speed value passed when no Speed attribute was given.
            m_pZMotion.MoveToFixPosM(PunchStringParser.GetValue(m_strMachCoor), m_strSpeed != null ? PunchStringParser.GetValue(m_strSpeed) : -1);
        }
        #endregion
    }
}
