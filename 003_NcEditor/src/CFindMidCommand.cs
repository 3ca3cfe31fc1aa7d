using System;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;

namespace NcEditor
{
    /// <summary>
    /// 找中心
    /// </summary>
    public class CFindMidCommand : CommandBase
    {
        #region member variable
        /// <summary>
        /// Declared fields only; this class adds no behaviour of its own here.
        /// </summary>
        private String m_strKeyOfTubeType;
        private String m_strCodes;
        #endregion
    }
}
