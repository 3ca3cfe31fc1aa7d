/*
 * Holds up to eight pairs of a culture name and a bitmap, stored as WPF dependency properties so
 * XAML can set or bind them. CurPath asks CultureManager for the active culture on each read. It
 * checks pairs 1 through 8 in order and returns the bitmap of the first pair whose name equals
 * that culture, or null when none match. CurPath is a plain property, so it raises no change
 * notification when the culture or a pair changes.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using Bravevia.Motion.IDE;

namespace ZFollowSystemUI.ZfsIde.IdeControls
{
    /// <summary>
    /// 包含语言属性的BitmapSource类
    /// </summary>
    public class CMyBitmapSource : DependencyObject
    {
        /// <summary>
        /// Bitmap returned when the active culture equals Lang1; registered without metadata, so it
        /// reads null until set.
        /// </summary>
        public static readonly DependencyProperty Lang1PathProperty
            = DependencyProperty.Register("Lang1Path", typeof(BitmapSource), typeof(CMyBitmapSource));

        /// <summary>
        /// The XAML loader and bindings call SetValue on the registered property directly, so logic
        /// added to this wrapper would not run for them.
        /// </summary>
        public BitmapSource Lang1Path
        {
            get { return (BitmapSource)GetValue(Lang1PathProperty); }
            set { SetValue(Lang1PathProperty, value); }
        }

        /// <summary>
        /// An unset name is null, so it can match only a null culture string, never a real one.
        /// </summary>
        public static readonly DependencyProperty Lang1Property
            = DependencyProperty.Register("Lang1", typeof(string), typeof(CMyBitmapSource));

        public string Lang1
        {
            get { return (string)GetValue(Lang1Property); }
            set { SetValue(Lang1Property, value); }
        }

        /// <summary>
        /// Pair 2 is reached only when the culture differs from Lang1, so if two pairs share a
        /// name, the lower-numbered pair wins.
        /// </summary>
        public static readonly DependencyProperty Lang2PathProperty
            = DependencyProperty.Register("Lang2Path", typeof(BitmapSource), typeof(CMyBitmapSource));

        public BitmapSource Lang2Path
        {
            get { return (BitmapSource)GetValue(Lang2PathProperty); }
            set { SetValue(Lang2PathProperty, value); }
        }

        /// <summary>
        /// Culture name for the second bitmap, compared with the same ordinal equality as Lang1.
        /// </summary>
        public static readonly DependencyProperty Lang2Property
            = DependencyProperty.Register("Lang2", typeof(string), typeof(CMyBitmapSource));

        public string Lang2
        {
            get { return (string)GetValue(Lang2Property); }
            set { SetValue(Lang2Property, value); }
        }

        /// <summary>
        /// Bitmap for pair 3, returned only when Lang1 and Lang2 both differ from the active
        /// culture.
        /// </summary>
        public static readonly DependencyProperty Lang3PathProperty
           = DependencyProperty.Register("Lang3Path", typeof(BitmapSource), typeof(CMyBitmapSource));

        public BitmapSource Lang3Path
        {
            get { return (BitmapSource)GetValue(Lang3PathProperty); }
            set { SetValue(Lang3PathProperty, value); }
        }

        /// <summary>
        /// Culture name for the third bitmap.
        /// </summary>
        public static readonly DependencyProperty Lang3Property
            = DependencyProperty.Register("Lang3", typeof(string), typeof(CMyBitmapSource));

        public string Lang3
        {
            get { return (string)GetValue(Lang3Property); }
            set { SetValue(Lang3Property, value); }
        }

        /// <summary>
        /// Bitmap for pair 4, checked after pairs 1 to 3.
        /// </summary>
        public static readonly DependencyProperty Lang4PathProperty
           = DependencyProperty.Register("Lang4Path", typeof(BitmapSource), typeof(CMyBitmapSource));

        public BitmapSource Lang4Path
        {
            get { return (BitmapSource)GetValue(Lang4PathProperty); }
            set { SetValue(Lang4PathProperty, value); }
        }

        /// <summary>
        /// Culture name for the fourth bitmap.
        /// </summary>
        public static readonly DependencyProperty Lang4Property
            = DependencyProperty.Register("Lang4", typeof(string), typeof(CMyBitmapSource));

        public string Lang4
        {
            get { return (string)GetValue(Lang4Property); }
            set { SetValue(Lang4Property, value); }
        }

        /// <summary>
        /// Bitmap for pair 5, checked after pairs 1 to 4.
        /// </summary>
        public static readonly DependencyProperty Lang5PathProperty
           = DependencyProperty.Register("Lang5Path", typeof(BitmapSource), typeof(CMyBitmapSource));

        public BitmapSource Lang5Path
        {
            get { return (BitmapSource)GetValue(Lang5PathProperty); }
            set { SetValue(Lang5PathProperty, value); }
        }

        /// <summary>
        /// Culture name for the fifth bitmap.
        /// </summary>
        public static readonly DependencyProperty Lang5Property
            = DependencyProperty.Register("Lang5", typeof(string), typeof(CMyBitmapSource));

        public string Lang5
        {
            get { return (string)GetValue(Lang5Property); }
            set { SetValue(Lang5Property, value); }
        }

        /// <summary>
        /// Bitmap for pair 6, checked after pairs 1 to 5.
        /// </summary>
        public static readonly DependencyProperty Lang6PathProperty
           = DependencyProperty.Register("Lang6Path", typeof(BitmapSource), typeof(CMyBitmapSource));

        public BitmapSource Lang6Path
        {
            get { return (BitmapSource)GetValue(Lang6PathProperty); }
            set { SetValue(Lang6PathProperty, value); }
        }

        /// <summary>
        /// Culture name for the sixth bitmap.
        /// </summary>
        public static readonly DependencyProperty Lang6Property
            = DependencyProperty.Register("Lang6", typeof(string), typeof(CMyBitmapSource));

        public string Lang6
        {
            get { return (string)GetValue(Lang6Property); }
            set { SetValue(Lang6Property, value); }
        }

        /// <summary>
        /// Bitmap for pair 7, checked after pairs 1 to 6.
        /// </summary>
        public static readonly DependencyProperty Lang7PathProperty
           = DependencyProperty.Register("Lang7Path", typeof(BitmapSource), typeof(CMyBitmapSource));

        public BitmapSource Lang7Path
        {
            get { return (BitmapSource)GetValue(Lang7PathProperty); }
            set { SetValue(Lang7PathProperty, value); }
        }

        /// <summary>
        /// Culture name for the seventh bitmap.
        /// </summary>
        public static readonly DependencyProperty Lang7Property
            = DependencyProperty.Register("Lang7", typeof(string), typeof(CMyBitmapSource));

        public string Lang7
        {
            get { return (string)GetValue(Lang7Property); }
            set { SetValue(Lang7Property, value); }
        }

        /// <summary>
        /// Bitmap for pair 8, the last one checked before CurPath falls back to null.
        /// </summary>
        public static readonly DependencyProperty Lang8PathProperty
           = DependencyProperty.Register("Lang8Path", typeof(BitmapSource), typeof(CMyBitmapSource));

        public BitmapSource Lang8Path
        {
            get { return (BitmapSource)GetValue(Lang8PathProperty); }
            set { SetValue(Lang8PathProperty, value); }
        }

        /// <summary>
        /// Culture name for the eighth bitmap; as with every pair, an unset name is null.
        /// </summary>
        public static readonly DependencyProperty Lang8Property
            = DependencyProperty.Register("Lang8", typeof(string), typeof(CMyBitmapSource));

        public string Lang8
        {
            get { return (string)GetValue(Lang8Property); }
            set { SetValue(Lang8Property, value); }
        }

        /// <summary>
        /// 根据当前语言ID返回对应的BitmapSource
        /// </summary>
        public BitmapSource CurPath
        {
            get
            {
                // The culture is fetched on every read, so the result follows whatever culture is
                // active at the moment of reading.
                CultureManager manager = CultureManager.GetInstance();
                string curLang = manager.GetActivateCulture();
                // String == compares ordinally and case-sensitively, so "zh-CN" does not match
                // "zh-cn".
                if (curLang == Lang1)
                {
                    return Lang1Path;
                }
                else if (curLang == Lang2)
                {
                    return Lang2Path;
                }
                else if (curLang == Lang3)
                {
                    return Lang3Path;
                }
                else if (curLang == Lang4)
                {
                    return Lang4Path;
                }
                else if (curLang == Lang5)
                {
                    return Lang5Path;
                }
                else if (curLang == Lang6)
                {
                    return Lang6Path;
                }
                else if (curLang == Lang7)
                {
                    return Lang7Path;
                }
                else if (curLang == Lang8)
                {
                    return Lang8Path;
                }
                // A culture matching none of the eight names yields null, so bindings on CurPath
                // must tolerate a missing image.
                return null;
            }
        }
    }
}
