/*
 * Button subclass that stores one background image for each visual state (normal, disabled,
 * mouse-over, pressed), plus an integer image type, as dependency properties. The class has no
 * behavior of its own. Styles or templates read these values through bindings or triggers. No
 * property is registered with metadata, so the images default to null, BkgndImageType defaults to
 * 0, and no change callbacks run.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Bravevia.Motion.IDE;

namespace ZFollowSystemUI.ZfsIde.IdeControls
{
    public class ButtonImg : Button
    {
        #region 依赖属性
        /// <summary>
        /// 正常状态下的背景图片
        /// </summary>
        public static readonly DependencyProperty NormalBkgndImageProperty = DependencyProperty.Register("NormalBkgndImage",
            typeof(BitmapSource), typeof(ButtonImg));
        /// <summary>
        /// The CLR wrapper only forwards to GetValue/SetValue. WPF bindings and styles set the
        /// value directly and bypass the wrapper, so logic added here would not run for them.
        /// </summary>
        public BitmapSource NormalBkgndImage
        {
            get { return (BitmapSource)GetValue(NormalBkgndImageProperty); }
            set { SetValue(NormalBkgndImageProperty, value); }
        }

        /// <summary>
        /// 不可用状态时的背景图片
        /// </summary>
        public static readonly DependencyProperty DisableBkgndImageProperty = DependencyProperty.Register("DisabledBkgndImage",
            typeof(BitmapSource), typeof(ButtonImg));
        public BitmapSource DisabledBkgndImage
        {
            get { return (BitmapSource)GetValue(DisableBkgndImageProperty); }
            set { SetValue(DisableBkgndImageProperty, value); }
        }

        /// <summary>
        /// 鼠标位于按钮上方时的背景图片
        /// </summary>
        public static readonly DependencyProperty MouseOverBkgndImageProperty = DependencyProperty.Register("MouseOverBkgndImage",
            typeof(BitmapSource), typeof(ButtonImg));
        public BitmapSource MouseOverBkgndImage
        {
            get { return (BitmapSource)GetValue(MouseOverBkgndImageProperty); }
            set { SetValue(MouseOverBkgndImageProperty, value); }
        }

        /// <summary>
        /// 按下按钮时的背景图片
        /// </summary>
        public static readonly DependencyProperty PressedBkgndImageProperty = DependencyProperty.Register("PressedBkgndImage",
            typeof(BitmapSource), typeof(ButtonImg));
        public BitmapSource PressedBkgndImage
        {
            get { return (BitmapSource)GetValue(PressedBkgndImageProperty); }
            set { SetValue(PressedBkgndImageProperty, value); }
        }

        /// <summary>
        /// 背景图片类型
        /// </summary>
        public static readonly DependencyProperty BkgndImageTypeProperty = DependencyProperty.Register("BkgndImageType",
            typeof(int), typeof(ButtonImg));
        /// <summary>
        /// What each integer value means is not defined in this class. Unset, the value is 0.
        /// </summary>
        public int BkgndImageType
        {
            get { return (int)GetValue(BkgndImageTypeProperty); }
            set { SetValue(BkgndImageTypeProperty, value); }
        }
        #endregion



    }

}
