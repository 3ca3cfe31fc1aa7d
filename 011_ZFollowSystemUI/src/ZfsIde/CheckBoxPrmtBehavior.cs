/*
 * Sets a CheckBox's checked state from a parameter whose value must be a boxed bool; converters
 * change nothing.
 */
using System.Windows.Controls;

namespace ZFollowSystemUI.ZfsIde
{
    public class CheckBoxPrmtBehavior : ParameterBehavior<CheckBox>
    {
        protected override void FormatShow()
        {
            AssociatedT.IsChecked = (bool)ParameterNodeView.Value;
        }

        protected override void ConverterShow()
        {
        }
    }
}
