/*
 * Shows a parameter's value as a Label's content, formatted with StringFormat when that is
 * non-empty and otherwise by ToString.
 */
using System.Windows.Controls;

namespace ZFollowSystemUI.ZfsIde
{
    public class LabelPrmtBehavior : ParameterBehavior<Label>
    {
        protected override void FormatShow()
        {
            string str;
            if (StringFormat == "" || StringFormat == null)
            {
                str = ParameterNodeView.Value.ToString();
            }
            else
            {
                str = string.Format(StringFormat, ParameterNodeView.Value);
            }
            AssociatedT.Content = str;
        }

        protected override void ConverterShow()
        {
            // The converter result is used as content directly, with null target type, parameter
            // and culture.
            AssociatedT.Content =
     ParamterConverter.Convert(ParameterNodeView.Value, null, null, null);
        }
    }
}
