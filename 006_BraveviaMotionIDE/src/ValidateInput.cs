/*
 * Walks an element and its logical descendants depth-first, returning false at the first one whose
 * Validation.HasError is set; a null element counts as valid.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 检查界面输入：元素及其逻辑子元素中没有绑定验证错误
    /// </summary>
    public static class ValidateInput
    {
        public static bool IsValid(DependencyObject element)
        {
            if (element == null)
            {
                return true;
            }
            if (Validation.GetHasError(element))
            {
                return false;
            }
            foreach (object child in LogicalTreeHelper.GetChildren(element))
            {
                DependencyObject dependencyObject = child as DependencyObject;
                // Logical children that are not DependencyObjects, such as plain strings, are
                // skipped.
                if (dependencyObject != null && !IsValid(dependencyObject))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
