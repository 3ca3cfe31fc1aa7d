/*
 * Extension that returns the first active window in the application's window list, or the main
 * window when none is active.
 */
using System.Windows;

namespace Bravevia.Motion.IDE
{
    public static class MCApplicationHelper
    {
        public static Window GetActiveWindow(this Application app)
        {
            foreach (Window window in app.Windows)
            {
                if (window.IsActive) return window;
            }
            return app.MainWindow;
        }
    }
}
