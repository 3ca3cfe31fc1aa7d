/*
 * Keeps the list of available themes and the current one. The static constructor builds every
 * theme add-in registered under the IDE theme path. Applying a theme by name merges its resource
 * dictionary into an application's or control's resources, makes it Current, saves its name to
 * settings and raises OnChangedTheme. A Theme attached property lets XAML apply a theme to a
 * ContentControl by setting a name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using Bravevia.Motion.IDE.Properties;

namespace Bravevia.Motion.IDE
{
    public static class ThemeManager
    {
        public static event EventHandler<ChangedThemeEventAgrs> OnChangedTheme;

        internal static void OnRaiseChangedTheme(ITheme old, ITheme @new)
        {
            // Raised only when the old and new themes differ, with a null sender since the class
            // is static.
            if (OnChangedTheme != null && old != @new)
            {
                OnChangedTheme(null, new ChangedThemeEventAgrs(old, @new));
            }
        }


        private static ITheme current;

        public static ITheme Current
        {
            get
            {
                // Resolved once and then cached. The name saved in settings picks the theme, and a
                // blank or unknown name falls back to the first registered theme. For example,
                // with themes Light and Dark, a saved "Dark" gives Dark and a saved "Blue" gives
                // Light.
                if (current != null)
                {
                    return current;
                }

                if (themes == null || themes.Count == 0)
                {
                    return null;
                }
                try
                {
                    string currentThemes = Settings.Default.Themes;
                    current = string.IsNullOrWhiteSpace(Settings.Default.Themes)
                        ? themes.FirstOrDefault()
                        : (themes.FirstOrDefault(d => d.ThemeName == currentThemes) ?? themes.FirstOrDefault());

                    return current;

                }
                catch (Exception)
                {

                    return current = themes.FirstOrDefault();
                }
            }
            private set
            {
                var old = current;
                var @new = value;

                current = value;
                // The name is saved on every assignment, so the getter restores the chosen theme
                // on the next start.
                Settings.Default.Themes = value.ThemeName;
                Settings.Default.Save();

                OnRaiseChangedTheme(old, @new);
            }
        }


        static ThemeManager()
        {
            // Registered before the designer-mode return, so the attached property exists in the
            // designer as well.
            ThemeProperty = DependencyProperty.RegisterAttached("Theme", typeof(string),
                typeof(ThemeManager), new FrameworkPropertyMetadata(string.Empty,
                  new PropertyChangedCallback(OnThemeChanged)));

            if (MCRuntime.IsDesignerMode)
            {
                return;
            }

            List<IAddInType> types = MCRuntime.Instance.AddIns.GetAddInTypes("/NcStudio/Runtime/IDE/Theme", false);
            foreach (IAddInType item in types)
            {
                // Add-ins that do not build into an ITheme are skipped.
                ITheme theme = MCRuntime.Instance.AddIns.BuildAddIn(item) as ITheme;
                if (theme != null)
                {
                    Themes.Add(theme);
                }
            }
        }

        private static List<ITheme> themes = new List<ITheme>();

        public static List<ITheme> Themes
        {
            get
            {
                if (themes == null)
                {
                    themes = new List<ITheme>();
                }
                return themes;
            }
        }



        public static void ApplyDefaultTheme(this Application app)
        {
            // Applies the current theme, possibly taken from settings, to the application's
            // resources.
            if (themes == null)
            {
                return;
            }
            if (Current != null)
            {
                InternalApplyThem(app.Resources, Current.ThemeName);
            }
        }

        public static void ApplyTheme(this Application app, string theme)
        {
            InternalApplyThem(app.Resources, theme);
        }




        internal static void InternalApplyThem(ResourceDictionary resuource, string theme)
        {


            try
            {
                // Does nothing when no registered theme has that name; exceptions from loading are
                // swallowed.
                if (themes == null || themes.Count == 0)
                {
                    return;
                }
                ITheme itheme = themes.FirstOrDefault(d => d.ThemeName == theme);
                if (itheme == null)
                {
                    return;
                }
                ResourceDictionary dictionary = itheme.GetThemeResourceDictionary();
                if (dictionary != null)
                {
                    // Merged dictionaries are replaced rather than appended, so only one theme's
                    // resources are merged at a time. If the dictionary cannot be loaded, the
                    // resources stay as they were, but the theme still becomes Current.
                    resuource.MergedDictionaries.Clear();
                    resuource.MergedDictionaries.Add(dictionary);
                }

                // Setting Current saves the name and raises the change event, even when only a
                // single control's resources were themed.
                Current = itheme;

            }
            catch (Exception)
            {
            }



        }

        public static void ApplyTheme(this ContentControl control, string theme)
        {
            InternalApplyThem(control.Resources, theme);
        }






        public static readonly DependencyProperty ThemeProperty;

        public static string GetTheme(DependencyObject d)
        {
            return (string)d.GetValue(ThemeProperty);
        }

        public static void SetTheme(DependencyObject d, string value)
        {
            d.SetValue(ThemeProperty, value);
        }

        #region 内部逻辑处理

        //当绑定主题的依赖属性的值发生了变化，重新设置主题
        private static void OnThemeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            //首先确保传入的是一个字符串类型
            string str = e.NewValue as string;
            // Resetting to the empty default applies nothing, so a theme already merged stays in
            // place.
            if (str == string.Empty)
            {
                return;
            }

            // Only ContentControl targets are themed; on other elements the value is stored but
            // has no effect.
            ContentControl control = d as ContentControl;
            if (control != null)
            {
                ApplyTheme(control, str);
            }

        }
        #endregion
    }
}
