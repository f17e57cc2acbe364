using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VellaLix.Module.WebSocket;
using VellaLix.Service;

namespace NemoClient.View
{
    /// <summary>
    /// Transparent overlay on the shared content where everyone in the call annotates. Strokes
    /// drawn here go to the annotation server through the service
    /// (startAnnotationDrawing/continueAnnotationDrawing); lines of others arrive through
    /// AppUIState (onWhiteboardLineDrawed) and a clear from anyone empties the overlay. The sharing
    /// side has its own tool bar (SwithToolbar turns drawing and the bar on and off); the receiving
    /// side gets ContentRecvAnnotationMenu.
    /// </summary>
    public partial class AnnotationWindow : Window
    {
        private WhiteboardStrokes mStrokes;
        private bool mIsContentSending = false;

        public AnnotationWindow()
        {
            InitializeComponent();
            mStrokes = new WhiteboardStrokes(annotationCanvas,
                (color, width, points) => NemoServiceFactory.getNemoService().startAnnotationDrawing(color, width, points),
                (points, isComplete) => NemoServiceFactory.getNemoService().continueAnnotationDrawing(points, isComplete));
        }

        /// <summary>
        /// An empty board of the given size. isContentSending: this side shares the content under
        /// the overlay and uses the overlay's own tool bar; otherwise the annotation menu for
        /// received content is opened.
        /// </summary>
        public void Reset(int width, int height, bool isContentSending)
        {
            if (width > 0 && height > 0)
            {
                annotationCanvas.Width = width;
                annotationCanvas.Height = height;
            }
            mStrokes.Clear();
            mIsContentSending = isContentSending;
            SetDrawingEnabled(true);
            toolBar.Visibility = isContentSending ? Visibility.Visible : Visibility.Collapsed;
            if (!isContentSending)
            {
                AppUIState.getIntance().OpenContentRecvAnnotationMenu();
            }
        }

        /// <summary>
        /// Places the overlay over the content area (screen coordinates).
        /// </summary>
        public void SetWindowSize(Rect rect)
        {
            Left = rect.X;
            Top = rect.Y;
            Width = rect.Width;
            Height = rect.Height;
        }

        /// <summary>
        /// The sharing side's annotate button: drawing and the tool bar go off (clicks reach the
        /// shared screen again) or back on.
        /// </summary>
        public void SwithToolbar()
        {
            bool enable = annotationCanvas.Background == null;
            SetDrawingEnabled(enable);
            toolBar.Visibility = (enable && mIsContentSending) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void SetDrawingEnabled(bool enable)
        {
            annotationCanvas.Background = enable ? new SolidColorBrush(Color.FromArgb(1, 255, 255, 255)) : null;
        }

        public void onWhiteboardLineDrawed(DrawLineResponseData data)
        {
            mStrokes.DrawLine(data);
        }

        public void onWhiteboardAllLinesCleared()
        {
            mStrokes.Clear();
        }

        public void SetPenColor(Color color)
        {
            mStrokes.PenColor = color;
        }

        public void SetPenWidth(int width)
        {
            mStrokes.PenWidth = width;
        }

        /// <summary>
        /// Clears the annotation for everyone.
        /// </summary>
        public void ClearAllLines()
        {
            mStrokes.Clear();
            NemoServiceFactory.getNemoService().clearAnnotation();
        }

        private void colorBtn_Click(object sender, RoutedEventArgs e)
        {
            SolidColorBrush brush = ((Button)sender).Background as SolidColorBrush;
            if (brush != null)
            {
                SetPenColor(brush.Color);
            }
        }

        private void widthCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem item = widthCombo.SelectedItem as ComboBoxItem;
            if (item != null && mStrokes != null)
            {
                SetPenWidth(int.Parse((string)item.Content));
            }
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            ClearAllLines();
        }

        private void btnHide_Click(object sender, RoutedEventArgs e)
        {
            SwithToolbar();
        }

        /// <summary>
        /// The sharing side ends the annotation it started.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().StopAnnotation();
            AppUIState.getIntance().CloseAnnotationWindow();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            AppUIState.getIntance().CloseContentRecvAnnotationMenu();
        }
    }
}
