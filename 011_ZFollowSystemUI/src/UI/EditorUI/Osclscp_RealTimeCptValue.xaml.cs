/*
 * Shows the latest 100 values of RealTimeCptValueDataCmpt as a red oscilloscope curve. The
 * constructor configures the scale parameters taken from the dock panel's data context. Outside
 * design mode, it installs a UiRefreshData delegate. While the control is visible, the delegate
 * redraws on every fifth call. It copies the data component's ring buffer into the curve when
 * updating is enabled, then auto-scales and renders.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using ZFollowSystemUI.ZfsIde.IdeControls.OscilloscopeCtrl;
using ZFollowSystem;

namespace ZFollowSystemUI.UI.EditorUI
{
    /// <summary>
    /// Osclscp_RealTimeCptValue.xaml 的交互逻辑
    /// </summary>
    public partial class Osclscp_RealTimeCptValue : UserControl
    {
        public Osclscp_RealTimeCptValue()
        {
            InitializeComponent();

            // The cast requires the XAML to set dockPanel's DataContext to an OsclscpParameters
            // instance; otherwise it throws.
            var oscParameters = (OsclscpParameters)dockPanel.DataContext;
            contextMenu.OsclscpPrmtrObject = oscParameters;
            oscParameters.VrtclScaleUnitName = "Hz";
            oscParameters.HrzntlScaleUnitName = "20ms";
            oscParameters.HrzntlScaleUnitValue = 20;
            oscParameters.HrzntlMinValue = 0;
            oscParameters.HrzntlMaxValue = 110;

            if (AppMode.IsInDesignMode)
                return;

            _autoFix.OsclscpPrmtrObject = oscParameters;

            //实时曲线初始化
            var realTimeCurve = new Curve();
            realTimeCurve.CurveBrush = Brushes.Red;
            // Pre-filling 100 points lets the delegate assign by index without ever changing the
            // list's size.
            for (int i = 0; i < 100; i++)
                realTimeCurve.Points.Add(new Point(0, 0));

            // Captured by the delegate, so the count persists across calls and is shared by them.
            int time = 0;

            ZfsComponents.RealTimeCptValueDataCmpt.UiRefreshData = delegate
            {
                if (!IsVisible)
                    return;
                // Calls 1 to 4 return early; the fifth call resets the counter and draws. Calls
                // made while the control is hidden do not count.
                if (++time < 5)
                    return;
                time = 0;
                if (operateCtrl.WhetherUpdate)
                {
                    // Adding 100 keeps (loc - k) non-negative for k up to 99. For example,
                    // WriteIndex 3 gives loc 103: k=0 reads index 3, k=3 reads index 0, and k=4
                    // reads index 99. The curve therefore runs backward from WriteIndex and wraps
                    // around.
                    int loc = ZfsComponents.RealTimeCptValueDataCmpt.WriteIndex + 100;

                    for (int k = 0; k < 100; k++)
                    {
                        int pos = (loc - k) % 100;
                        var p = new Point(k, (double)ZfsComponents.RealTimeCptValueDataCmpt.CptValueList[pos]);
                        realTimeCurve.Points[k] = p;
                    }
                }
                // Scaling and rendering still run when updating is switched off, so the frozen
                // curve keeps being redrawn.
                _autoFix.DetectData(realTimeCurve, 5, 5);
                carveCtrl.StrikeRender();
            };

            //将虚拟示波器曲线设置为技术指标的瞬时值
            carveCtrl.CurveList.Add(realTimeCurve);
        }
        /// <summary>
        /// Receives the parameters object only outside design mode and rescales the axes from the
        /// curve on each redraw.
        /// </summary>
        private readonly AutoFixScale _autoFix = new AutoFixScale();

    }
}
