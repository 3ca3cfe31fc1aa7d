/*
 * Oscilloscope-style control that plots sample data from the sample data manager component as two
 * curves, the original list in red and the simplified list in green. The constructor sets the axis
 * unit names, applies fixed vertical limits while auto-set is enabled, and hooks the redraw to
 * both the manager's RefreshSampleData event and the parameters' RefreshUiEvent. The first redraw
 * is posted to the dispatcher so that it runs after construction.
 */
using System;
using System.Collections.Generic;

using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;
using Bravevia.Utility;

using ZFollowSystem;
using ZFollowSystem.Actions.SampleActions;

using ZFollowSystemUI.ZfsIde.IdeControls.OscilloscopeCtrl;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;

namespace ZFollowSystemUI.UI.EditorUI
{
    public partial class Osclscp_SampleCurve : UserControl
    {
        private readonly AutoFixScale _autoFix = new AutoFixScale();

        public Osclscp_SampleCurve()
        {
                InitializeComponent();

                // In the designer nothing is wired up, so the DataContext cast and the component
                // access below are skipped.
                if (AppMode.IsInDesignMode) return;

                // The dock panel's DataContext must already be an OsclscpParameters instance here,
                // or the cast throws.
                OsclscpParameters prmtrObject = (OsclscpParameters)dockPanel.DataContext;
                prmtrObject.HrzntlScaleUnitName = "Hz";
                prmtrObject.VrtclScaleUnitName = "mm";
                if (prmtrObject.IsAutoSetParameter)
                {
                    prmtrObject.VrtclMinValue = -5;
                    prmtrObject.VrtclMaxValue = 20;
                    prmtrObject.VrtclScaleUnitValue = 0.5;
                }
                _autoFix.OsclscpPrmtrObject = prmtrObject;
                ZfsComponents.SampleDataManagerCmpt.RefreshSampleData += RefreshSampleCurve;
                // Re-applies the same fixed vertical range of -5 to 20 with 0.5 steps before each
                // redraw, so user edits are overwritten while auto-set is on.
                prmtrObject.RefreshUiEvent = () =>
                {
                    if (prmtrObject.IsAutoSetParameter)
                    {
                        prmtrObject.VrtclMinValue = -5;
                        prmtrObject.VrtclMaxValue = 20;
                        prmtrObject.VrtclScaleUnitValue = 0.5;
                    }
                    RefreshSampleCurve();
                };

                Application.Current.Dispatcher.BeginInvoke(new Action(RefreshSampleCurve));
        }
        private void RefreshSampleCurve()
        {
            // Clears the old curves first; when the simplified list is null the method returns
            // before StrikeRender with the curve list left empty.
            carveCtrl.CurveList.Clear();
            Curve curve_1 = new Curve() { CurveBrush = Brushes.Red };
            Curve curve_2 = new Curve() { CurveBrush = Brushes.Green };

            List<CstmPoint> _simpList = ZfsComponents.SampleDataManagerCmpt.SimpliedList;
            List<CstmPoint> _orgianlList = ZfsComponents.SampleDataManagerCmpt.OriginalList;
            if (_simpList == null) return;
            foreach (CstmPoint item in _simpList)
                curve_2.Points.Add(new Point((double)item.CptValue, item.DistValue / 100));
            foreach (CstmPoint item in _orgianlList)
                curve_1.Points.Add(new Point((double)item.CptValue, item.DistValue / 100));

            // Only the simplified curve is passed to the auto-scaler; the red original curve is
            // not considered when the scale is fitted.
            _autoFix.DetectData(curve_2, 1, 5);

            carveCtrl.CurveList.Add(curve_1);
            carveCtrl.CurveList.Add(curve_2);
            carveCtrl.StrikeRender();
        }
    }
}
