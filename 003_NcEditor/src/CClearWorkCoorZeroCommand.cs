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
        /// Stays null when no entry parses as an integer.
        /// </summary>
        protected int[] m_nExcludeAxes;

        #endregion

        #region override
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            String strTemp = addInType_.Element.GetAttribute("ExcludeAxes");

            // An empty attribute yields one empty entry that fails to parse, leaving the array
            // null.
            string[] strArray = strTemp.Split(',');
            for (int i = 0; i < strArray.Length; i++)
            {
                string str = strArray[i];
                int axis = -1;
                if (Int32.TryParse(str, out axis))
                {
                    // Resized to i+1, not to a count of parsed entries, so a skipped entry leaves
                    // a 0 hole: "1,x,3" gives {1,0,3}.
                    Array.Resize(ref m_nExcludeAxes, i + 1);
                    m_nExcludeAxes[i] = axis;
                }
            }
            return base.Build(addInType_, ref buildError_);
        }
        #endregion
    }
}
