/*
 * A Button that carries four background image sources for the normal, disabled, mouse-over and
 * pressed states, plus an integer image type, all as dependency properties, so styles and triggers
 * can pick an image per state. Each source property has a read-only getter returning the
 * BitmapSource held in that source's CurPath. The getters read the dependency property on every
 * access and raise no change notification of their own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace ZFollowSystemUI.ZfsIde.IdeControls
{
    public class MultiLangButtonImg : Button
    {
        /// <summary>
        /// These are registered with MultiLangButtonImg as owner, so they are owned by
        /// this class.
        /// </summary>
        public static readonly DependencyProperty m_NormalBkgndProperty = DependencyProperty.Register("m_ButtonNormalBkgnd", typeof(CMyBitmapSource), typeof(MultiLangButtonImg));
        /// <summary>
        /// The registered names carry a "Button" infix that the static field names lack. Bindings
        /// and XAML use the registered name, which matches the m_Button... wrapper properties.
        /// </summary>
        public static readonly DependencyProperty m_DisabledBkgndProperty = DependencyProperty.Register("m_ButtonDisabledBkgnd", typeof(CMyBitmapSource), typeof(MultiLangButtonImg));
        public static readonly DependencyProperty m_MouseOverBkgndProperty = DependencyProperty.Register("m_ButtonMouseOverBkgnd", typeof(CMyBitmapSource), typeof(MultiLangButtonImg));
        public static readonly DependencyProperty m_PressedBkgndProperty = DependencyProperty.Register("m_ButtonPressedBkgnd", typeof(CMyBitmapSource), typeof(MultiLangButtonImg));

        /// <summary>
        /// Requires m_ButtonNormalBkgnd to be set. No default metadata is registered, so an unset
        /// value reads as null and accessing CurPath throws.
        /// </summary>
        public BitmapSource NormalBkgndImage
        {
            get
            {
                return m_ButtonNormalBkgnd.CurPath;
            }
        }
        /// <summary>
        /// WPF can bypass this wrapper when it sets values from XAML or bindings, so it must stay a
        /// plain GetValue/SetValue pass-through.
        /// </summary>
        public CMyBitmapSource m_ButtonNormalBkgnd
        {
            get
            {
                return (CMyBitmapSource)GetValue(m_NormalBkgndProperty);
            }
            set
            {
                SetValue(m_NormalBkgndProperty, value);
            }
        }

        public BitmapSource DisabledBkgndImage
        {
            get
            {
                return m_ButtonDisabledBkgnd.CurPath;
            }
        }
        public CMyBitmapSource m_ButtonDisabledBkgnd
        {
            get
            {
                return (CMyBitmapSource)GetValue(m_DisabledBkgndProperty);
            }
            set
            {
                SetValue(m_DisabledBkgndProperty, value);
            }
        }
        /// <summary>
        /// Same precondition as the other image getters: the mouse-over source must be set first.
        /// </summary>
        public BitmapSource MouseOverBkgndImage
        {
            get
            {
                return m_ButtonMouseOverBkgnd.CurPath;
            }
        }
        public CMyBitmapSource m_ButtonMouseOverBkgnd
        {
            get
            {
                return (CMyBitmapSource)GetValue(m_MouseOverBkgndProperty);
            }
            set
            {
                SetValue(m_MouseOverBkgndProperty, value);
            }
        }

        public BitmapSource PressedBkgndImage
        {
            get
            {
                return m_ButtonPressedBkgnd.CurPath;
            }
        }
        public CMyBitmapSource m_ButtonPressedBkgnd
        {
            get
            {
                return (CMyBitmapSource)GetValue(m_PressedBkgndProperty);
            }
            set
            {
                SetValue(m_PressedBkgndProperty, value);
            }

        }

        /// <summary>
        /// Holds an image type number for styles or triggers to choose from. With no metadata
        /// registered, it reads 0 until it is set.
        /// </summary>
        public int MultiBkgndImageType
        {
            get { return (int)GetValue(BkgndImageTypeProperty); }
            set { SetValue(BkgndImageTypeProperty, value); }
        }

        /// <summary>
        /// Registered with MultiLangButtonImg as owner.
        /// </summary>
        public static readonly DependencyProperty BkgndImageTypeProperty = DependencyProperty.Register("MultiBkgndImageType", typeof(int), typeof(MultiLangButtonImg));
    }
}
