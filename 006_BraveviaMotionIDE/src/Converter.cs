/*
 * Supplies small WPF value converters for XAML bindings: nullable bool to Visibility, bool
 * inversion, a null test, and a general type conversion for primitive values. The bool and
 * Visibility converters cast their input directly, so a value of another type throws
 * InvalidCastException rather than falling back.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// Three-way mapping: null gives Hidden (layout space kept), true gives Visible, false gives
    /// Collapsed. ConvertBack reverses it, so Hidden returns to null.
    /// </summary>
    public class BoolenToVisibilityConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var b = (bool?)value;
            if (b == null)
                return Visibility.Hidden;
            else if (b == true)
                return Visibility.Visible;
            else
                return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var v = (Visibility)value;
            bool? p = null;
            if (v == Visibility.Collapsed)
                p = false;
            else if (v == Visibility.Visible)
                p = true;
            return p;
        }
    }
    /// <summary>
    /// Inverts in both directions, so it works for TwoWay bindings; a null value throws on the
    /// unboxing cast.
    /// </summary>
    public class BoolenEvertConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !((bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !((bool)value);
        }
    }
    /// <summary>
    /// True for any non-null value; it cannot be used two-way.
    /// </summary>
    public class InstanceToBoolen : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(value == null);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    public class BasicTypeConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value becomes the target type's default, e.g. 0 for int; a reference target
            // gets a new instance through its parameterless constructor, and a string target gets an empty string.
            if (value == null)
                return targetType == typeof(string) ? string.Empty : Activator.CreateInstance(targetType);
            // Non-null values go through Convert.ChangeType, which needs IConvertible; for example
            // a double 3.7 bound to an int target becomes 4.
            return System.Convert.ChangeType(value, targetType);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Mirrors Convert for the way back, with the same null defaults.
            if (value == null)
                return targetType == typeof(string) ? string.Empty : Activator.CreateInstance(targetType);
            return System.Convert.ChangeType(value, targetType);
        }
    }
}
