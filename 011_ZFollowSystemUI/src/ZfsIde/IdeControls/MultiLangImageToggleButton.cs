/*
 * ToggleButton subclass whose four state images are CMyBitmapSource dependency properties named
 * with an m_ prefix. Each read-only BitmapSource property returns the CurPath of its matching
 * CMyBitmapSource. Those read-only properties are plain CLR getters, not dependency properties, so
 * they raise no change notification. They are also re-read only when a binding re-queries them.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;

namespace ZFollowSystemUI.ZfsIde.IdeControls
{
    //多语言图片ToggleButton，图片分普通、鼠标停靠、按下、不可用四种，每种都有自己对应的语言
    public class MultiLangImageToggleButton : ToggleButton
    {
        /// <summary>
        /// The registered name "m_NormalBkgnd" must match the wrapper name below so that XAML can
        /// set it.
        /// </summary>
        public static readonly DependencyProperty m_NormalBkgndProperty = DependencyProperty.Register("m_NormalBkgnd",
            typeof(CMyBitmapSource), typeof(MultiLangImageToggleButton));
        /// <summary>
        /// 正常状态下的背景图片
        /// </summary>
        public BitmapSource NormalBkgndImage
        {
            // Throws NullReferenceException if m_NormalBkgnd was never set, because the property
            // defaults to null.
            get { return m_NormalBkgnd.CurPath; }
           
        }
        public CMyBitmapSource m_NormalBkgnd
        {
            get { return (CMyBitmapSource)GetValue(m_NormalBkgndProperty); }
            set { SetValue(m_NormalBkgndProperty, value); }
        }

        public static readonly DependencyProperty m_DisabledBkgndProperty = DependencyProperty.Register("m_DisabledBkgnd",
            typeof(CMyBitmapSource), typeof(MultiLangImageToggleButton));
        /// <summary>
        /// 不可用状态时的背景图片
        /// </summary>
        public BitmapSource DisabledBkgndImage
        {
            // Same null dependency as the normal image: m_DisabledBkgnd must be set before this is
            // read.
            get { return m_DisabledBkgnd.CurPath; }
            
        }
        public CMyBitmapSource m_DisabledBkgnd
        {
            get { return (CMyBitmapSource)GetValue(m_DisabledBkgndProperty); }
            set { SetValue(m_DisabledBkgndProperty, value); }
        }


        public static readonly DependencyProperty m_MouseOverBkgndProperty = DependencyProperty.Register("m_MouseOverBkgnd",
            typeof(CMyBitmapSource), typeof(MultiLangImageToggleButton));
        /// <summary>
        /// 鼠标位于按钮上方时的背景图片
        /// </summary>
        public BitmapSource MouseOverBkgndImage
        {
            // Needs m_MouseOverBkgnd to be set; otherwise this read fails.
            get { return m_MouseOverBkgnd.CurPath; }
           
        }
        public CMyBitmapSource m_MouseOverBkgnd
        {
            get { return (CMyBitmapSource)GetValue(m_MouseOverBkgndProperty); }
            set { SetValue(m_MouseOverBkgndProperty, value); }
        }


        public static readonly DependencyProperty m_CheckedBkgndProperty = DependencyProperty.Register("m_CheckedBkgnd",
            typeof(CMyBitmapSource), typeof(MultiLangImageToggleButton));
        /// <summary>
        /// 按下按钮时的背景图片
        /// </summary>
        public BitmapSource CheckedBkgndImage
        {
            // Needs m_CheckedBkgnd to be set; otherwise this read fails.
            get { return m_CheckedBkgnd.CurPath; }
            
        }
        public CMyBitmapSource m_CheckedBkgnd
        {
            get { return (CMyBitmapSource)GetValue(m_CheckedBkgndProperty); }
            set { SetValue(m_CheckedBkgndProperty, value); }
        }
    }

}
