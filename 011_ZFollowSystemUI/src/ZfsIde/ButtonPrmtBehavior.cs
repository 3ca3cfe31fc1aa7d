/*
 * Shows a parameter on a Button: its value as content, formatted with StringFormat unless that is
 * empty, and its description as tooltip; the converter path leaves the button unchanged.
 */
using System.Windows.Controls;

namespace ZFollowSystemUI.ZfsIde
{
    public class ButtonPrmtBehavior:ParameterBehavior<Button>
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
            AssociatedT.ToolTip = ParameterNodeView.Description;
        }
        protected override void ConverterShow()
        {
        }
    }
}
