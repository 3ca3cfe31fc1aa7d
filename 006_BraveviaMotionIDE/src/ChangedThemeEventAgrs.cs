/*
 * Carries the previous and the newly selected theme for ThemeManager's change event.
 */
using System;

namespace Bravevia.Motion.IDE
{
    public class ChangedThemeEventAgrs : EventArgs
    {
        public ITheme Old { get; private set; }

        public ITheme New { get; private set; }

        public ChangedThemeEventAgrs(ITheme old, ITheme @new)
        {
            this.Old = old;
            this.New = @new;
        }
    }
}
