using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace NemoClient.View.Utils
{
    /// <summary>
    /// Text drawn as outlined glyphs: filled with Fill and edged with Stroke, so it stays readable
    /// over video. Long text wraps at MaxTextWidth and is cut at MaxTextHeight.
    /// </summary>
    public class OutlinedText : FrameworkElement
    {
        private static FrameworkPropertyMetadata Affects(object defaultValue)
        {
            return new FrameworkPropertyMetadata(defaultValue,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender,
                (d, e) => ((OutlinedText)d).mGeometry = null);
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(OutlinedText), Affects(string.Empty));
        public static readonly DependencyProperty FontProperty =
            DependencyProperty.Register("Font", typeof(FontFamily), typeof(OutlinedText), Affects(new FontFamily("Segoe UI")));
        public static readonly DependencyProperty FontSizeProperty =
            DependencyProperty.Register("FontSize", typeof(double), typeof(OutlinedText), Affects(12.0));
        public static readonly DependencyProperty BoldProperty =
            DependencyProperty.Register("Bold", typeof(bool), typeof(OutlinedText), Affects(false));
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(Brush), typeof(OutlinedText), Affects(Brushes.White));
        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register("Stroke", typeof(Brush), typeof(OutlinedText), Affects(Brushes.Black));
        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register("StrokeThickness", typeof(double), typeof(OutlinedText), Affects(1.0));
        public static readonly DependencyProperty MaxTextWidthProperty =
            DependencyProperty.Register("MaxTextWidth", typeof(double), typeof(OutlinedText), Affects(0.0));
        public static readonly DependencyProperty MaxTextHeightProperty =
            DependencyProperty.Register("MaxTextHeight", typeof(double), typeof(OutlinedText), Affects(0.0));

        private Geometry mGeometry;

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public FontFamily Font
        {
            get { return (FontFamily)GetValue(FontProperty); }
            set { SetValue(FontProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public bool Bold
        {
            get { return (bool)GetValue(BoldProperty); }
            set { SetValue(BoldProperty, value); }
        }

        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        /// <summary>
        /// Width at which the text wraps; 0 means no wrapping.
        /// </summary>
        public double MaxTextWidth
        {
            get { return (double)GetValue(MaxTextWidthProperty); }
            set { SetValue(MaxTextWidthProperty, value); }
        }

        /// <summary>
        /// Height beyond which lines are left out; 0 means no limit.
        /// </summary>
        public double MaxTextHeight
        {
            get { return (double)GetValue(MaxTextHeightProperty); }
            set { SetValue(MaxTextHeightProperty, value); }
        }

        private FormattedText CreateFormattedText()
        {
            Typeface typeface = new Typeface(Font, FontStyles.Normal, Bold ? FontWeights.Bold : FontWeights.Normal, FontStretches.Normal);
            FormattedText text = new FormattedText(Text ?? string.Empty, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                typeface, FontSize > 0 ? FontSize : 12.0, Fill ?? Brushes.White, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            if (MaxTextWidth > 0)
                text.MaxTextWidth = MaxTextWidth;
            if (MaxTextHeight > 0)
                text.MaxTextHeight = MaxTextHeight;
            return text;
        }

        private Geometry TextGeometry
        {
            get
            {
                if (mGeometry == null)
                    mGeometry = CreateFormattedText().BuildGeometry(new Point(StrokeThickness / 2, StrokeThickness / 2));
                return mGeometry;
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            FormattedText text = CreateFormattedText();
            double width = (MaxTextWidth > 0 ? System.Math.Min(text.WidthIncludingTrailingWhitespace, MaxTextWidth) : text.WidthIncludingTrailingWhitespace) + StrokeThickness;
            double height = text.Height + StrokeThickness;
            return new Size(width, height);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Pen pen = Stroke != null && StrokeThickness > 0 ? new Pen(Stroke, StrokeThickness) : null;
            drawingContext.DrawGeometry(Fill, pen, TextGeometry);
        }
    }
}
