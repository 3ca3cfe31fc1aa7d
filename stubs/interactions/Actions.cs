// Stand-in for Microsoft.Expression.Interactions (the actions that go with System.Windows.Interactivity, which the
// package registry here does not serve): CallMethodAction, which calls a method of an object when its trigger
// fires, and ChangePropertyAction, which sets a property of an object. Only what the shipped pages use (the file
// page hands its list's selection to the file browser and opens a folder or file on a double click; the parameter
// page hands the grid's cell selection and edits to the parameter view; the tools page, the backups' selection).
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Interactivity;

namespace Microsoft.Expression.Interactivity.Core
{
    /// <summary>
    /// Calls the public method MethodName of TargetObject (the element when not set): a method
    /// without parameters, or one of (object sender, EventArgs e) whose second parameter takes the trigger's
    /// argument; the sender is the element.
    /// </summary>
    public class CallMethodAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty TargetObjectProperty =
            DependencyProperty.Register("TargetObject", typeof(object), typeof(CallMethodAction));

        public static readonly DependencyProperty MethodNameProperty =
            DependencyProperty.Register("MethodName", typeof(string), typeof(CallMethodAction));

        public object TargetObject
        {
            get { return GetValue(TargetObjectProperty); }
            set { SetValue(TargetObjectProperty, value); }
        }

        public string MethodName
        {
            get { return (string)GetValue(MethodNameProperty); }
            set { SetValue(MethodNameProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            object target = TargetObject ?? AssociatedObject;
            foreach (MethodInfo method in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (method.Name != MethodName || method.ReturnType != typeof(void))
                {
                    continue;
                }
                ParameterInfo[] parameters = method.GetParameters();
                if (parameters.Length == 0)
                {
                    method.Invoke(target, null);
                    return;
                }
                if (parameters.Length == 2 && parameters[0].ParameterType == typeof(object)
                    && parameter != null && parameters[1].ParameterType.IsInstanceOfType(parameter))
                {
                    method.Invoke(target, new[] { AssociatedObject, parameter });
                    return;
                }
            }
            throw new ArgumentException(target.GetType().Name + " has no method " + MethodName + " to call.");
        }
    }

    /// <summary>Sets the public property PropertyName of TargetObject (the element when not set) to Value.</summary>
    public class ChangePropertyAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty TargetObjectProperty =
            DependencyProperty.Register("TargetObject", typeof(object), typeof(ChangePropertyAction));

        public static readonly DependencyProperty PropertyNameProperty =
            DependencyProperty.Register("PropertyName", typeof(string), typeof(ChangePropertyAction));

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(ChangePropertyAction));

        public object TargetObject
        {
            get { return GetValue(TargetObjectProperty); }
            set { SetValue(TargetObjectProperty, value); }
        }

        public string PropertyName
        {
            get { return (string)GetValue(PropertyNameProperty); }
            set { SetValue(PropertyNameProperty, value); }
        }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            object target = TargetObject ?? AssociatedObject;
            PropertyInfo property = target.GetType().GetProperty(PropertyName, BindingFlags.Public | BindingFlags.Instance);
            if (property == null || !property.CanWrite)
            {
                throw new ArgumentException(target.GetType().Name + " has no settable property " + PropertyName + ".");
            }
            property.SetValue(target, Value, null);
        }
    }
}
