/*
 * Plots the last 100 real-time follow-error samples as a red oscilloscope curve. The constructor
 * sets the scales on the OsclscpParameters shared with the context menu and the auto-scaler. It
 * then hooks a refresh callback on RealTimeFollowErrorDataCmpt that copies the sample ring into
 * the curve and redraws.
 */
using System.Windows;
using System.Windows.Controls;
using ZFollowSystemUI.ZfsIde.IdeControls.OscilloscopeCtrl;

namespace ZFollowSystemUI.UI.EditorUI
{
    /// <summary>
    /// Interaction logic for Osclscp_RealTimeFollowError.xaml
    /// </summary>
    public partial class Osclscp_RealTimeFollowError : UserControl
    {
        private readonly AutoFixScale _autoFix = new AutoFixScale();
        public Osclscp_RealTimeFollowError()
        {
            InitializeComponent();
            
            OsclscpParameters parm = (OsclscpParameters)dockPanel.DataContext;
            contextMenu.OsclscpPrmtrObject = parm;
            parm.VrtclScaleUnitName = "mm";
            parm.VrtclMinValue = -2.5F;
            parm.VrtclScaleUnitValue = 0.1;
            
            parm.HrzntlScaleUnitName = "20ms";
            parm.HrzntlMinValue = 0F;
            parm.HrzntlScaleUnitValue = 1F;

            // In the designer only the scales are set, and no callback or curve is attached.
            if (ZFollowSystem.AppMode.IsInDesignMode)
            {
                return;
            }

            _autoFix.OsclscpPrmtrObject = parm;

            var realTimeCurve = new Curve();
            realTimeCurve.CurveBrush = System.Windows.Media.Brushes.Red;
            for (int i = 0; i < 100; i++)
            {
                realTimeCurve.Points.Add(new Point());
            }

            int time = 0;
            // The callback does nothing while the control is hidden, and it skips its first four
            // runs because time must reach 5.
            ZfsComponents.RealTimeFollowErrorDataCmpt.UiRefreshData = () =>
            {
                if (!IsVisible)
                {
                    return;
                }

                time += 1;
                if (time < 5)
                {
                    return;
                }

                if (operateCtrl.WhetherUpdate)
                {
                    var writeIndex = ZfsComponents.RealTimeFollowErrorDataCmpt.WriteIndex + 100; //防止出现减法索引越界      
                    //获取实时数据并更新入动画列表
                    for (int i = 0; i < 100; i++)
                    {
                        // Point i reads the slot i places behind WriteIndex, wrapping; with
                        // WriteIndex 3, i = 3 reads slot 0 and i = 4 reads slot 99.
                        var index = (writeIndex - i) % 100;
                        var point = new Point(i, ZfsComponents.RealTimeFollowErrorDataCmpt.ErrorValueList[index]);
                        realTimeCurve.Points[i] = point;
                    }
                }

                // Rescaling and redraw run even when WhetherUpdate is false, so a frozen curve
                // still gets redrawn.
                _autoFix.DetectData(realTimeCurve, 0.01, 0.01);

                //触发鼠标移动按钮，刷新显示界面
                carveCtrl.StrikeRender();
            };

            carveCtrl.CurveList.Add(realTimeCurve);
        }
        
    }
}
