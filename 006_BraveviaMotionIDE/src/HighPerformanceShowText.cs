/*
 * Draws a window of document lines with a line-number gutter directly in OnRender, instead of
 * creating an element for each line. The window starts at ShowUIFrom and is ShowUICount lines
 * tall. Each render recomputes ShowUICount from the control height and font size, hands it to the
 * document, then asks the document for lines by index until it returns null. Setting Current
 * slides the window so that line stays visible, and a TrackBackground band is drawn behind it. The
 * document is created on first access of Docment if none was assigned.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Globalization;
namespace Bravevia.Motion.IDE
{
    public class HighPerformanceShowText : FrameworkElement
    {
        /// <summary>
        /// The font and foreground properties reuse TextElement's definitions with Inherits, so a
        /// value set on an ancestor such as a window applies here unless it is set locally.
        /// </summary>
        public static readonly DependencyProperty FontSizeProperty =
            TextElement.FontSizeProperty.AddOwner(typeof(HighPerformanceShowText),
                new FrameworkPropertyMetadata(SystemFonts.MessageFontSize, FrameworkPropertyMetadataOptions.Inherits));
        public static readonly DependencyProperty ForegroundProperty =
            TextElement.ForegroundProperty.AddOwner(typeof(HighPerformanceShowText),
                new FrameworkPropertyMetadata(SystemColors.ControlTextBrush, FrameworkPropertyMetadataOptions.Inherits));
        /// <summary>
        /// Background reuses Panel's property and default value but, unlike the font properties, is
        /// not inherited from ancestors.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty =
            Panel.BackgroundProperty.AddOwner(typeof(HighPerformanceShowText), 
                new FrameworkPropertyMetadata(Panel.BackgroundProperty.DefaultMetadata.DefaultValue, FrameworkPropertyMetadataOptions.None));
        public static readonly DependencyProperty FontStyleProperty =
            TextElement.FontStyleProperty.AddOwner(typeof(HighPerformanceShowText),
                new FrameworkPropertyMetadata(SystemFonts.MessageFontStyle, FrameworkPropertyMetadataOptions.Inherits));
        public static readonly DependencyProperty FontFamilyProperty =
            TextElement.FontFamilyProperty.AddOwner(typeof(HighPerformanceShowText), 
                new FrameworkPropertyMetadata(SystemFonts.MessageFontFamily, FrameworkPropertyMetadataOptions.Inherits));
        public static readonly DependencyProperty FontStretchProperty =
            TextElement.FontStretchProperty.AddOwner(typeof(HighPerformanceShowText),
               new FrameworkPropertyMetadata(TextElement.FontStretchProperty.DefaultMetadata.DefaultValue, FrameworkPropertyMetadataOptions.Inherits));
        public static readonly DependencyProperty FontWeightProperty =
            TextElement.FontWeightProperty.AddOwner(typeof(HighPerformanceShowText),
              new FrameworkPropertyMetadata(SystemFonts.MessageFontWeight, FrameworkPropertyMetadataOptions.Inherits));
        /// <summary>
        /// Each property registered from here on carries AffectsRender, so any change schedules a
        /// new OnRender pass.
        /// </summary>
        public static readonly DependencyProperty NumericBackgroundProperty =
            DependencyProperty.Register("NumericBackground",
            typeof(Brush),
            typeof(HighPerformanceShowText),
               new FrameworkPropertyMetadata(Brushes.Gray, FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// Brush for the line numbers drawn in the gutter.
        /// </summary>
        public static readonly DependencyProperty NumericForekgroundProperty =
            DependencyProperty.Register("NumericForekground",
                typeof(Brush),
                typeof(HighPerformanceShowText),
                   new FrameworkPropertyMetadata(SystemColors.ControlTextBrush, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty TrackBackgroundProperty =
            DependencyProperty.Register("TrackBackground",
                typeof(Brush),
                typeof(HighPerformanceShowText),
                   new FrameworkPropertyMetadata(Brushes.LightGray, FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// Index of the tracked line, compared against ShowUIFrom to place the band.
        /// </summary>
        public static readonly DependencyProperty CurrentProperty =
            DependencyProperty.Register("Current",
                typeof(int),
                typeof(HighPerformanceShowText),
                   new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty ShowUIFromProperty =
            DependencyProperty.Register("ShowUIFrom",
                typeof(int),
                typeof(HighPerformanceShowText),
                   new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// The default of 50 is replaced on every render by the number of rows that fit the height.
        /// </summary>
        public static readonly DependencyProperty ShowUICountProperty =
            DependencyProperty.Register("ShowUICount",
                typeof(int),
                typeof(HighPerformanceShowText),
                   new FrameworkPropertyMetadata(50, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty EnableTrackProperty =
            DependencyProperty.Register("EnableTrack",
                typeof(bool),
                typeof(HighPerformanceShowText),
                   new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));
        #region 依赖属性
        [Bindable(true), Localizability(LocalizationCategory.None), TypeConverter(typeof(FontSizeConverter)), Category("Appearance")]
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }
        /// <summary>
        /// 显示文本内容的颜色。
        /// </summary>
        [Bindable(true), Category("Appearance")]
        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }
        /// <summary>
        /// 获取或设置一个 Brush，它绘制控件的背景。
        /// </summary>
        [Bindable(true), Category("Appearance")]
        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }
        /// <summary>
        /// 在 System.Windows.Documents.TextElement 中获取或设置字体样式。
        /// </summary>
        [Bindable(true), Category("Appearance")]
        public FontStyle FontStyle
        {
            get { return (FontStyle)GetValue(FontStyleProperty); }
            set { SetValue(FontStyleProperty, value); }
        }
        /// <summary>
        /// 在 System.Windows.Documents.TextElement 中获取或设置所请求字体的字体系列。
        /// </summary>
        [Bindable(true), Localizability(LocalizationCategory.Font), Category("Appearance")]
        public FontFamily FontFamily
        {
            get { return (FontFamily)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }
        /// <summary>
        /// 在 System.Windows.Documents.TextElement 中获取或设置字体拉伸(横向缩放特性)。
        /// </summary>
        [Bindable(true), Category("Appearance")]
        public FontStretch FontStretch
        {
            get { return (FontStretch)GetValue(FontStretchProperty); }
            set { SetValue(FontStretchProperty, value); }
        }
        /// <summary>
        /// 在 System.Windows.Documents.TextElement 中获取或设置字体的粗细。
        /// </summary>
        [Bindable(true), Category("Appearance")]
        public FontWeight FontWeight
        {
            get { return (FontWeight)GetValue(FontWeightProperty); }
            set { SetValue(FontWeightProperty, value); }
        }
        /// <summary>
        /// 获取或设置一个 Brush，它绘制行号背景。
        /// </summary>
        [Bindable(true), Category("Appearance")]
        public Brush NumericBackground
        {
            get { return (Brush)GetValue(NumericBackgroundProperty); }
            set { SetValue(NumericBackgroundProperty, value); }
        }
        [Bindable(true), Category("Appearance")]
        public Brush NumericForekground
        {
            get { return (Brush)GetValue(NumericForekgroundProperty); }
            set { SetValue(NumericForekgroundProperty, value); }
        }
        [Bindable(true), Category("Appearance")]
        public Brush TrackBackground
        {
            get { return (Brush)GetValue(TrackBackgroundProperty); }
            set { SetValue(TrackBackgroundProperty, value); }
        }
        [Browsable(false)]
        public int Current
        {
            get { return (int)GetValue(CurrentProperty); }
            set
            {
                  // Reading Docment creates a default document if none is set, so Total can always
                  // be read here.
                  var ShowUIFrom = this.ShowUIFrom;
                  var ShowUICount = this.ShowUICount;
                  var total = this.Docment.Total;
                 // A line outside ShowUIFrom..ShowUIFrom+ShowUICount moves the window to start at
                 // that line, or to end at Total when that would run past it, clamped at 0. With
                 // 50 rows and Total 120, value 100 gives 150 > 120, so ShowUIFrom becomes 70.
                 // With Total 30 the result would be -20, which is clamped to 0.
                 if (value > ShowUIFrom + ShowUICount || value < ShowUIFrom)
                {
                   ShowUIFrom =  value + ShowUICount > total ? total - ShowUICount : value;
                    if (ShowUIFrom < 0)
                        ShowUIFrom = 0;
                    this.ShowUIFrom = ShowUIFrom;
                }
                SetValue(CurrentProperty, value);
            }
        }
        [Browsable(false)]
        public int ShowUIFrom
        {
            get { return (int)GetValue(ShowUIFromProperty); }
            set
            {
                // Writes only on a real change, so assigning the current start leaves the property
                // untouched.
                if (ShowUIFrom != value)
                    SetValue(ShowUIFromProperty, value);
            }
        }
        [Browsable(false)]
        public int ShowUICount
        {
            get { return (int)GetValue(ShowUICountProperty); }
            // Private because OnRender sets it from the available height; a change is also copied
            // to the document's ShowUICount, so both agree on the window size.
            private set
            {
                if (ShowUICount != value)
                {
                    this.Docment.ShowUICount = value;
                    SetValue(ShowUICountProperty, value);
                }
            }
        }
        public bool EnableTrack
        {
            get { return (bool)GetValue(EnableTrackProperty); }
            set { if (EnableTrack != value) SetValue(EnableTrackProperty, value); }
        }

        #endregion
        #region 构造和属性
        /// <summary>
        /// Initializes a new instance of the <see cref="Bravevia.Motion.IDE.HighPerformanceShowText"/> class.
        /// </summary>
        public HighPerformanceShowText()
        {
        }
        [Browsable(false)]
        public IHighPerformanceDocment Docment
        {
            // Lazily creates a HighPerformanceDocment bound to this control on first read.
            get
            {
                if (docment == null)
                    docment = new HighPerformanceDocment(this);
                return docment;
            }
            set
            {
                // The new document is stored before Current is reset, because the Current setter
                // reads Docment.Total; the window and tracked line then return to 0 and the
                // control redraws.
                docment = value;
                ShowUIFrom = 0;
                Current = 0;
                InvalidateVisual();
            }
        }
        private IHighPerformanceDocment docment;
        #endregion
        protected override void OnRender(DrawingContext drawingContext)
        {
            var doc = Docment;
            if (doc == null)
            {
                base.OnRender(drawingContext);
                return;
            }
            int numericWidth = 0;
            var current = Current;
            int showUIfrom = ShowUIFrom;
            var showUIcount = this.ShowUICount;
            var enableTrack = this.EnableTrack;
            Size renderSize = RenderSize;
            Rect renderRect = new Rect(renderSize);
            double fontSize = FontSize;
            FontFamily fontFamily = FontFamily;
            FontStyle fontStyle = FontStyle;
            FontWeight fontWeight = FontWeight;
            FontStretch fontStretch = FontStretch;
            CultureInfo culture = CultureInfo.CurrentUICulture;
            FlowDirection direciton = FlowDirection;
            // One typeface is built per render from the inherited font properties and reused for
            // every number and line.
            Typeface face = new Typeface(fontFamily, fontStyle, fontWeight, fontStretch);
            Brush rightTextBrush = Foreground;
            Brush numericBrush = NumericForekground;
            // The visible row count is derived on every render: 600 pixels high at font size 12
            // gives 50. The assignment goes through the private setter, which also updates the
            // document.
            showUIcount = ShowUICount = (int)(renderSize.Height / (fontSize));
            // The gutter holds Total's digit count plus one: Total 1234 gives format D5, so 1 is
            // measured as 00001 to get the gutter's pixel width. With Total 0 the format is D0 and
            // the width of "1" is used.
            int total = doc.Total;
            //行号宽度
            if (total > 0)
                numericWidth = ((int)total).ToString().Length + 1;
            //计算最宽的行号字符串宽度为最终行号矩形宽度
            var numricText = new FormattedText(1.ToString("D" + numericWidth), culture, direciton, face, fontSize, rightTextBrush);
            double numericRectWidth = numricText.Width;
            // All drawing is clipped to the control's bounds until the Pop after the loop.
            drawingContext.PushClip(new RectangleGeometry(renderRect));
            // The whole area is filled first, then the gutter and band are painted over it, and
            // the text is drawn last so it sits on top.
            drawingContext.DrawRectangle(Background, null, renderRect);
            //绘制左侧行号背景
            drawingContext.DrawRectangle(NumericBackground, null,
                new Rect(0, 0, numericRectWidth + 20, renderSize.Height));
            // The band is drawn only while Current is in the window. Its top is the row offset
            // times fontSize, which matches how text rows advance, and its height is the measured
            // text height.
            if (current >= showUIfrom && current <= showUIfrom + showUIcount)
            {
                //绘制跟踪背景
                drawingContext.DrawRectangle(TrackBackground, null,
                    new Rect(0, fontSize *(current - showUIfrom), renderSize.Width,numricText.Height));
            }
            Point point = new Point(0, 0);
            string numericFormatString = "D" + numericWidth;
            // Runs through showUIcount inclusive, so one extra, possibly partial, row can appear
            // at the bottom. The loop stops early once GetLine returns null past the document's
            // end. Rows step by fontSize rather than by the measured text height.
            for (int line = 0; line <= showUIcount; line++)
            {
                var text = doc.GetLine(line + showUIfrom);
                if (text == null)
                    break;
                FormattedText ftRight = new FormattedText(text, culture, direciton, face, fontSize, rightTextBrush);
                // Numbers shown are the document's line indexes, starting at 0, zero-padded to the
                // gutter width.
                FormattedText ftLeft = new FormattedText((line + showUIfrom).ToString(numericFormatString), culture, direciton, face, fontSize, numericBrush);
                point.X = 10;//左侧行号偏移值
                drawingContext.DrawText(ftLeft, point);
                // Numbers start 10 px inside the gutter, which ends at width + 20; text begins 5
                // px past the gutter's edge.
                point.X = numericRectWidth + 25;//右侧文本偏移值
                drawingContext.DrawText(ftRight, point);
                point.Y += fontSize;
            }
            drawingContext.Pop();
            base.OnRender(drawingContext);
        }
    }
}
