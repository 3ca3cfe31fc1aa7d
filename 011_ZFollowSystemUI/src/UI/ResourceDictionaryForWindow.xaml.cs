/*
 * Handles a Canvas Loaded event by creating an EditorWindow_TextBoxView and showing it inside that
 * canvas; the sender must be a Canvas.
 */
using System.Windows;
using System.Windows.Controls;
using ZFollowSystemUI.UI.EditorUI;

namespace ZFollowSystemUI.UI
{
    public partial class ResourceDictionaryForWindow : ResourceDictionary
    {
        public void OnCanvasLoaded(object sender, RoutedEventArgs e)
        {
            var ss =(Canvas) sender;
            var ss1 = new EditorWindow_TextBoxView();
            ss1.ShowInCanvas(ss);
        }
    }
}
