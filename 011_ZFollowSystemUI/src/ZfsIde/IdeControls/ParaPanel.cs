/*
 * Panel that fills itself on Loaded with the elements returned by UIItems.GetItems, skipping the
 * fill in designer mode.
 */
using System.Windows;
using System.Windows.Controls;
using Bravevia.MotionControl.Core;

namespace ZFollowSystemUI.ZfsIde.IdeControls
{
    public class ParaPanel: WrapPanel
    {
        public ParaPanel()
        {
            this.Loaded += AddChildren;
        }

        public void AddChildren(object sender, RoutedEventArgs args)
        {
            if (MCRuntime.IsDesignerMode)
            {
                return;
            }

            // Loaded can fire again when the panel re-enters the visual tree; clearing first
            // rebuilds the children instead of appending to them.
            this.Children.Clear();

            var items = UIItems.GetItems();
            foreach (var item in items)
            {
                // An element repeated in the item list is added only once.
                if (!this.Children.Contains(item))
                {
                    this.Children.Add(item);
                }
            }
        }
    }
}
