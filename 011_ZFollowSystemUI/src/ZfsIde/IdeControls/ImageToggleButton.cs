/*
 * ToggleButton subclass holding background images for the normal, disabled, mouse-over and checked
 * states as dependency properties. A style or template is expected to choose among them. The
 * registered names repeat ButtonImg's, which is allowed because the owner type differs. With no
 * metadata, each image defaults to null.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;

namespace ZFollowSystemUI.ZfsIde.IdeControls
{
    public class ImageToggleButton : ToggleButton
    {
        /// <summary>
        /// 正常状态下的背景图片
        /// </summary>
        public static readonly DependencyProperty NormalBkgndImageProperty = DependencyProperty.Register("NormalBkgndImage",
            typeof(BitmapSource), typeof(ImageToggleButton));
        /// <summary>
        /// Only forwards to the dependency property; bindings and styles bypass this wrapper.
        /// </summary>
        public BitmapSource NormalBkgndImage
        {
            get { return (BitmapSource)GetValue(NormalBkgndImageProperty); }
            set { SetValue(NormalBkgndImageProperty, value); }
        }

        /// <summary>
        /// 不可用状态时的背景图片
        /// </summary>
        public static readonly DependencyProperty DisabledBkgndImageProperty = DependencyProperty.Register("DisabledBkgndImage",
            typeof(BitmapSource), typeof(ImageToggleButton));
        public BitmapSource DisabledBkgndImage
        {
            get { return (BitmapSource)GetValue(DisabledBkgndImageProperty); }
            set { SetValue(DisabledBkgndImageProperty, value); }
        }

        /// <summary>
        /// 鼠标位于按钮上方时的背景图片
        /// </summary>
        public static readonly DependencyProperty MouseOverBkgndImageProperty = DependencyProperty.Register("MouseOverBkgndImage",
            typeof(BitmapSource), typeof(ImageToggleButton));
        public BitmapSource MouseOverBkgndImage
        {
            get { return (BitmapSource)GetValue(MouseOverBkgndImageProperty); }
            set { SetValue(MouseOverBkgndImageProperty, value); }
        }

        /// <summary>
        /// 按下按钮时的背景图片
        /// </summary>
        public static readonly DependencyProperty CheckedBkgndImageProperty = DependencyProperty.Register("CheckedBkgndImage",
            typeof(BitmapSource), typeof(ImageToggleButton));
        public BitmapSource CheckedBkgndImage
        {
            get { return (BitmapSource)GetValue(CheckedBkgndImageProperty); }
            set { SetValue(CheckedBkgndImageProperty, value); }
        }
    }

}
