/*
 * A TabItem that carries four background image sources as dependency properties, one each for the
 * general, unable, mouse-on and selected looks, so templates and XAML can set or bind them. Each
 * source property has a read-only companion that returns the BitmapSource held in that source's
 * CurPath. The companions are plain CLR getters, not dependency properties, so they raise no
 * change notification and read the current value on each access.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using ZFollowSystem;

namespace ZFollowSystemUI.ZfsIde.IdeControls
{
    public class ImageTabItem : TabItem
    {
        /// <summary>
        /// Each registered name matches its CLR wrapper property, which is what XAML and bindings
        /// resolve against. With no metadata given, the default value is null.
        /// </summary>
        public static readonly DependencyProperty m_GeneralBkgndProperty = DependencyProperty.Register("m_GeneralBkgnd", typeof(CMyBitmapSource), typeof(ImageTabItem));
        public static readonly DependencyProperty m_UnableBkgndProperty = DependencyProperty.Register("m_UnableBkgnd", typeof(CMyBitmapSource), typeof(ImageTabItem));
        public static readonly DependencyProperty m_MouseOnBkgndProperty = DependencyProperty.Register("m_MouseOnBkgnd", typeof(CMyBitmapSource), typeof(ImageTabItem));
        public static readonly DependencyProperty m_SelectedBkgndProperty = DependencyProperty.Register("m_SelectedBkgnd", typeof(CMyBitmapSource), typeof(ImageTabItem));

        /// <summary>
        /// The matching m_GeneralBkgnd must be set before this is read; with no value, GetValue
        /// yields null and dereferencing it throws.
        /// </summary>
        public BitmapSource GeneralBkgndImage
        {
            get
            {
                return m_GeneralBkgnd.CurPath;
            }
        }
        /// <summary>
        /// The wrapper only forwards to GetValue and SetValue. WPF can set the property without
        /// calling it, so extra logic placed here would be skipped.
        /// </summary>
        public CMyBitmapSource m_GeneralBkgnd
        {
            get
            {
                return (CMyBitmapSource)GetValue(m_GeneralBkgndProperty);
            }
            set
            {
                SetValue(m_GeneralBkgndProperty, value);
            }
        }

        public BitmapSource UnableBkgndImage
        {
            get
            {
                return m_UnableBkgnd.CurPath;
            }
        }
        public CMyBitmapSource m_UnableBkgnd
        {
            get
            {
                return (CMyBitmapSource)GetValue(m_UnableBkgndProperty);
            }
            set
            {
                SetValue(m_UnableBkgndProperty, value);
            }
        }
        public BitmapSource MouseOnBkgndImage
        {
            get
            {
                return m_MouseOnBkgnd.CurPath;
            }
        }
        public CMyBitmapSource m_MouseOnBkgnd
        {
            get
            {
                return (CMyBitmapSource)GetValue(m_MouseOnBkgndProperty);
            }
            set
            {
                SetValue(m_MouseOnBkgndProperty, value);
            }
        }

        /// <summary>
        /// Like the other image getters, it needs its source property set first.
        /// </summary>
        public BitmapSource SelectedBkgndImage
        {
            get
            {
                return m_SelectedBkgnd.CurPath;
            }
        }
        public CMyBitmapSource m_SelectedBkgnd
        {
            get
            {
                return (CMyBitmapSource)GetValue(m_SelectedBkgndProperty);
            }
            set
            {
                SetValue(m_SelectedBkgndProperty, value);
            }
        }
    }
}
