/*
 * Two TextBlock behaviors: one shows the parameter value, formatted with StringFormat or passed
 * through the converter, and the other shows the parameter's name.
 */
using System.Windows.Controls;

namespace ZFollowSystemUI.ZfsIde
{
    public class TextBlockPrmtBehavior:ParameterBehavior<TextBlock>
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
            AssociatedT.Text = str;
        }
        protected override void ConverterShow()
        {
            // The converter gets null target type, parameter and culture, and the ToString of its
            // result becomes the text.
            AssociatedT.Text =
                ParamterConverter.Convert(ParameterNodeView.Value, null, null, null).ToString();
        }
    }
    public class TextBlockPrmtNameBehavior : ParameterBehavior<TextBlock>
    {
        protected override void FormatShow()
        {
            AssociatedT.Text = ParameterNodeView.Name;
        }
    }
}
