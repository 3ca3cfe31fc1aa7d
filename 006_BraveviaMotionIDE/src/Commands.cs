/*
 * Provides the WPF binding and command pieces for a bit-port I/O view. A multi-value converter
 * turns sampling settings into a short label, and PortModel wraps one IBitPort. Each command takes
 * an IList of PortModel items and forwards to a PortModel action. Most commands apply that action
 * to every item, while ModifyPropertyCommand edits only the first. PortModel reads Port once into
 * a local and does nothing when it is null.
 */
using Bravevia.Utility;
using System.Globalization;
using System;
using System.Windows.Data;
using System.Windows;
using Bravevia.MotionControl.Core;
using System.Collections;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Threading;


namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// Expects exactly four bindings in order: a bool fast flag, a ushort interval, a bool event
    /// flag, and a bool that picks E over D. If any binding is still unset, the label is empty.
    /// </summary>
    public class SampleIntervalConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            foreach (object item in values)
            {
                if (item.Equals(DependencyProperty.UnsetValue))
                    return "";
            }
            // These casts unbox, so values[1] must be a boxed ushort; a bound int or double throws
            // InvalidCastException.
            bool isfast = (bool)values[0];
            double interval = (ushort)values[1];
            bool isevent = (bool)values[2];
            bool bf6015 = (bool)values[3];
            string s = string.Empty;
            // In event mode s stays empty. Example: isfast true, interval 2, bf6015 false gives
            // "D,F:8 S:2ms". A raw interval of 1 is shown as 1.5 with F:6, and with isfast false
            // the label reads "D, S:2ms".
            if (!isevent)
            {
                if (interval == 1) //最小1.5ms
                    interval = 1.5;
                if (interval == 0)//最小1ms
                    interval = 1.0;
                string sfast = isfast ? "F:" + (interval * 4).ToString() : string.Empty;
                string sd = bf6015 ? "E" : "D";
                s = string.Format("{0},{1} S:{2}ms", sd, sfast, interval);
            }
            return s;
        }

        /// <summary>
        /// One-way only; nothing is written back to the sources.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
    #region PortModel
    /// <summary>
    /// InBitPort and OutBitPort are the same port seen through each interface, and each is null
    /// when the port does not implement it.
    /// </summary>
    public class PortModel : ModelBase
    {
        public PortModel(IBitPort bitPort)
        {
            Port = bitPort;
            OutBitPort = this.Port as IOutBitPort;
            InBitPort = this.Port as IInBitPort;
        }

        public IBitPort Port { get; private set; }

        public IInBitPort InBitPort { get; private set; }

        public IOutBitPort OutBitPort { get; private set; }

        /// <summary>
        /// TestOn and Testoff set IsTested together with a TestValue; TestCancel clears only
        /// IsTested, leaving the last TestValue on the port.
        /// </summary>
        public void TestOn()
        {
            IBitPort temp = this.Port;
            if (temp == null)
                return;
            temp.IsTested = true;
            temp.TestValue = true;
        }

        public void Testoff()
        {
            IBitPort temp = this.Port;
            if (temp == null)
                return;
            temp.IsTested = true;
            temp.TestValue = false;
        }

        public void TestCancel()
        {
            IBitPort temp = this.Port;
            if (temp == null)
                return;
            temp.IsTested = false;
        }

        public void ModifyPolarity()
        {
            IBitPort temp = this.Port;
            if (temp == null)
                return;
            // Flips in place, so running it twice restores the original polarity.
            temp.Polarity = !temp.Polarity;
        }

        public void ModifyProperty()
        {
            IBitPort temp = this.Port;
            if (temp == null)
                return;
            // Ui.SaveData runs only when the dialog returns true, not on false or null.
            bool? res = BitPortPropertyDialog.Show(MCApplicationHelper.GetActiveWindow(Application.Current), Properties.Resources.Log_BitPortamend, temp);
            if (res == true)
                Ui.SaveData();
        }
    }
    #endregion

    /// <summary>
    /// Enabled for any IList, including an empty one. Every element must be a PortModel, because
    /// the foreach cast throws InvalidCastException on anything else.
    /// </summary>
    public class TestOnCommand : CommandBase
    {
        public override bool CanExecute(object parameter)
        {
            return !((parameter as System.Collections.IList) == null);
        }

        public override void Execute(object parameter)
        {
            System.Collections.IList list = parameter as System.Collections.IList;
            foreach (PortModel item in list)
            {
                item.TestOn();
            }
        }
    }

    public class TestOffCommand : CommandBase
    {
        public override bool CanExecute(object parameter)
        {
            return !((parameter as System.Collections.IList) == null);
        }

        public override void Execute(object parameter)
        {
            System.Collections.IList list = parameter as System.Collections.IList;
            foreach (PortModel item in list)
            {
                item.Testoff();
            }
        }
    }
    public class CancelTestCommand : CommandBase
    {
        public override bool CanExecute(object parameter)
        {
            return !((parameter as System.Collections.IList) == null);
        }

        public override void Execute(object parameter)
        {
            System.Collections.IList list = parameter as System.Collections.IList;
            foreach (PortModel item in list)
            {
                item.TestCancel();
            }
        }
    }


    /// <summary>
    /// Performs the same per-item TestCancel as CancelTestCommand; which ports it reaches depends
    /// only on the list passed in.
    /// </summary>
    public class CancelAllCommand : CommandBase
    {
        public override bool CanExecute(object parameter)
        {
            return !((parameter as System.Collections.IList) == null);
        }

        public override void Execute(object parameter)
        {
            System.Collections.IList list = parameter as System.Collections.IList;
            foreach (PortModel item in list)
            {
                item.TestCancel();
            }
        }
    }
    public class ModifyPolarityCommand : CommandBase
    {
        public override bool CanExecute(object parameter)
        {
            return !((parameter as System.Collections.IList) == null);
        }

        public override void Execute(object parameter)
        {
            System.Collections.IList list = parameter as System.Collections.IList;

            foreach (PortModel item in list)
            {
                item.ModifyPolarity();
            }
        }
    }

    public class ModifyPropertyCommand : CommandBase
    {
        /// <summary>
        /// Captured by CanExecute and reused by Execute, so Execute acts on the list from the
        /// latest CanExecute query. The parameter is read only while no list has been captured.
        /// </summary>
        System.Collections.IList selectPorts;
        public override bool CanExecute(object parameter)
        {
            selectPorts = parameter as System.Collections.IList;

            // Disabled in designer mode, while the machine refuses parameter changes, and for a
            // null or empty list.
            return (!MCRuntime.IsDesignerMode)
                && MCRuntime.Instance.Machine.CanModifyParameter
                && selectPorts != null
                && selectPorts.Count != 0;
        }

        public override void Execute(object parameter)
        {
            if (selectPorts == null)
            {
                selectPorts = parameter as System.Collections.IList;
                if (selectPorts == null || selectPorts.Count == 0)
                    return;
            }
            // Only the first port in the list is edited, even when several are selected.
            PortModel model = (PortModel)selectPorts[0];
            model.ModifyProperty();
        }
    }
}
