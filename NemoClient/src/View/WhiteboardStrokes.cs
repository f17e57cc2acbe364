using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using VellaLix.Module.WebSocket;

namespace NemoClient.View
{
    /// <summary>
    /// The line drawing shared by the whiteboard and the annotation windows. Strokes drawn with
    /// the mouse on the canvas are drawn locally and sent through the given start/continue calls
    /// (the service's whiteboard or annotation drawing); lines drawn by others arrive through
    /// DrawLine. Canvas coordinates are the board's own, so the canvas has the board's size and
    /// is scaled by its container.
    /// </summary>
    internal class WhiteboardStrokes
    {
        // Points of a stroke are sent in small batches while the mouse moves.
        private const int SEND_BATCH = 5;

        private readonly Canvas mCanvas;
        private readonly Action<string, int, List<Point>> mStartDrawing;
        private readonly Action<List<Point>, bool> mContinueDrawing;

        private Polyline mOwnLine = null;
        private List<Point> mPendingPoints = new List<Point>();
        // Lines of others still being drawn, by author and line sequence.
        private Dictionary<string, Polyline> mRemoteLines = new Dictionary<string, Polyline>();

        public Color PenColor { get; set; } = Colors.Red;
        public int PenWidth { get; set; } = 4;

        public WhiteboardStrokes(Canvas canvas, Action<string, int, List<Point>> startDrawing, Action<List<Point>, bool> continueDrawing)
        {
            mCanvas = canvas;
            mStartDrawing = startDrawing;
            mContinueDrawing = continueDrawing;
            mCanvas.MouseLeftButtonDown += Canvas_MouseLeftButtonDown;
            mCanvas.MouseMove += Canvas_MouseMove;
            mCanvas.MouseLeftButtonUp += Canvas_MouseLeftButtonUp;
        }

        private static string ToColorString(Color c)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}", c.R, c.G, c.B);
        }

        private Polyline NewLine(Brush stroke, double width)
        {
            Polyline line = new Polyline();
            line.Stroke = stroke;
            line.StrokeThickness = width;
            line.StrokeLineJoin = PenLineJoin.Round;
            line.StrokeStartLineCap = PenLineCap.Round;
            line.StrokeEndLineCap = PenLineCap.Round;
            mCanvas.Children.Add(line);
            return line;
        }

        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point p = e.GetPosition(mCanvas);
            mCanvas.CaptureMouse();
            mOwnLine = NewLine(new SolidColorBrush(PenColor), PenWidth);
            mOwnLine.Points.Add(p);
            mPendingPoints = new List<Point>();
            mStartDrawing(ToColorString(PenColor), PenWidth, new List<Point> { p });
        }

        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (mOwnLine == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Point p = e.GetPosition(mCanvas);
            mOwnLine.Points.Add(p);
            mPendingPoints.Add(p);
            if (mPendingPoints.Count >= SEND_BATCH)
            {
                mContinueDrawing(mPendingPoints, false);
                mPendingPoints = new List<Point>();
            }
        }

        private void Canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (mOwnLine == null)
            {
                return;
            }
            Point p = e.GetPosition(mCanvas);
            mOwnLine.Points.Add(p);
            mPendingPoints.Add(p);
            // The last batch ends the stroke.
            mContinueDrawing(mPendingPoints, true);
            mPendingPoints = new List<Point>();
            mOwnLine = null;
            mCanvas.ReleaseMouseCapture();
        }

        /// <summary>
        /// Draws (a part of) a line from the server. The first part of a line carries its colour
        /// and width; later parts of the same line continue it.
        /// </summary>
        public void DrawLine(DrawLineResponseData data)
        {
            if (data == null || data.p == null || data.p.Length == 0)
            {
                return;
            }
            string key = data.id + "&seq=" + data.seq;
            Polyline line;
            string color;
            int width;
            if (data.IsColorAndWidthDefined(out color, out width))
            {
                Brush stroke = Brushes.Black;
                try
                {
                    stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
                }
                catch (FormatException)
                {
                }
                line = NewLine(stroke, width);
                mRemoteLines[key] = line;
            }
            else if (!mRemoteLines.TryGetValue(key, out line))
            {
                line = NewLine(new SolidColorBrush(PenColor), PenWidth);
                mRemoteLines[key] = line;
            }

            foreach (WhiteboardPoint point in data.p)
            {
                line.Points.Add(new Point(point.x, point.y));
            }

            if (data.IsLineEnd())
            {
                mRemoteLines.Remove(key);
            }
        }

        public void Clear()
        {
            mCanvas.Children.Clear();
            mRemoteLines.Clear();
            mOwnLine = null;
        }
    }
}
