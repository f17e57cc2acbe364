using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VellaLix.Module.WebSocket;
using VellaLix.Service;

namespace NemoClient.View
{
    /// <summary>
    /// The whiteboard of the call. Strokes drawn here go to the whiteboard server through the
    /// service (startDrawing/continueDrawing); lines of others arrive through AppUIState
    /// (onWhiteboardLineDrawed) and a clear from anyone empties the board.
    /// </summary>
    public partial class WhiteboardWindow : Window
    {
        private WhiteboardStrokes mStrokes;
        private ColorSelectWindow mColorSelectWindow = null;

        public WhiteboardWindow()
        {
            InitializeComponent();
            mStrokes = new WhiteboardStrokes(boardCanvas,
                (color, width, points) => NemoServiceFactory.getNemoService().startDrawing(color, width, points),
                (points, isComplete) => NemoServiceFactory.getNemoService().continueDrawing(points, isComplete));
        }

        /// <summary>
        /// A board of the given size (the size the whiteboard server gives), empty.
        /// </summary>
        public void Reset(int width, int height)
        {
            if (width > 0 && height > 0)
            {
                boardCanvas.Width = width;
                boardCanvas.Height = height;
            }
            mStrokes.Clear();
        }

        public void onWhiteboardLineDrawed(DrawLineResponseData data)
        {
            mStrokes.DrawLine(data);
        }

        public void onWhiteboardAllLinesCleared()
        {
            mStrokes.Clear();
        }

        private void btnColor_Click(object sender, RoutedEventArgs e)
        {
            if (mColorSelectWindow != null)
            {
                mColorSelectWindow.Close();
            }
            mColorSelectWindow = new ColorSelectWindow();
            mColorSelectWindow.Owner = this;
            Point pos = btnColor.PointToScreen(new Point(0, btnColor.ActualHeight));
            mColorSelectWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            mColorSelectWindow.Left = pos.X;
            mColorSelectWindow.Top = pos.Y;
            mColorSelectWindow.ColorSelected += (s, args) =>
            {
                mStrokes.PenColor = args.Color;
                colorSample.Background = new SolidColorBrush(args.Color);
                mColorSelectWindow.Close();
                mColorSelectWindow = null;
            };
            mColorSelectWindow.Show();
        }

        private void widthCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem item = widthCombo.SelectedItem as ComboBoxItem;
            if (item != null && mStrokes != null)
            {
                mStrokes.PenWidth = int.Parse((string)item.Content);
            }
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            mStrokes.Clear();
            NemoServiceFactory.getNemoService().clearWhiteboard();
        }

        /// <summary>
        /// Ends the whiteboard for the call; AppUIState closes this window when the whiteboard is
        /// reported closed.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            NemoServiceFactory.getNemoService().stopWhiteboard(AppUIState.getIntance().CallIndex);
        }

        private void ToolBar_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
                BtnMainMax_Click(sender, e);
            else
                DragMove();
        }

        private void BtnMainMin_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void BtnMainMax_Click(object sender, RoutedEventArgs e)
        {
            WindowState = (WindowState == WindowState.Maximized) ? WindowState.Normal : WindowState.Maximized;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (mColorSelectWindow != null)
            {
                mColorSelectWindow.Close();
                mColorSelectWindow = null;
            }
        }
    }
}
