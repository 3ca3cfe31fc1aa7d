/*
 * Main runtime window. The constructor fixes the size at 800 by 600, shows the window in the
 * taskbar in self mode, and merges the application resource dictionary into the application-wide
 * resources. The Loaded handler clears the first-render flag, and the close routed command closes
 * the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ZFollowSystem;

namespace ZFollowSystemUI.UI
{
    /// <summary>
    /// 运行时主窗体
    /// </summary>
    public partial class EditorWindow : Window
    {
        public static RoutedUICommand CloseWindowCommand = new RoutedUICommand("CloseWindowCommand", "CloseWindowCommand", typeof(EditorWindow));

        public EditorWindow()
        {
            InitializeComponent();
            if(AppMode.IsSelfMode)ShowInTaskbar = true;
            Width = 800;
            Height = 600;
            var dictionary = new ResourceDictionary();
            dictionary.Source = new Uri("ZFollowSystemUI;component/UI/ResourceDictionaryForApplication.xaml", UriKind.Relative);
            Application.Current.Resources.MergedDictionaries.Add(dictionary);
        }

        private void FollowWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //最早启动完成
            ZFollowSystem.AppMode.IsFirstRenderUi = false;
        }
        private void CloseWindowExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }
    }
}
