/*
 * Offers four fixed colors as buttons. Each click handler stores its color and at once raises
 * ColorSelected with a ColorEventArgs carrying it, so a subscriber gets the choice on every click
 * and nothing here closes the window.
 */
namespace NemoClient.View
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public partial class ColorSelectWindow : Window
    {
        /// <summary>
        /// Starts as blue, and each button handler overwrites it just before raising the event.
        /// </summary>
        private Color mSelectedColor = Colors.Blue;
        public event EventHandler<ColorEventArgs> ColorSelected;

        public ColorSelectWindow()
        {
            this.InitializeComponent();
        }

        private void yellowBtn_Click(object sender, RoutedEventArgs e)
        {
            this.mSelectedColor = Colors.Yellow;
            RaiseColorSelected(this.mSelectedColor);
        }

        private void blackBtn_Click(object sender, RoutedEventArgs e)
        {
            this.mSelectedColor = Colors.Black;
            RaiseColorSelected(this.mSelectedColor);
        }

        private void blueBtn_Click(object sender, RoutedEventArgs e)
        {
            this.mSelectedColor = Colors.Blue;
            RaiseColorSelected(this.mSelectedColor);
        }

        private void redBtn_Click(object sender, RoutedEventArgs e)
        {
            this.mSelectedColor = Colors.Red;
            RaiseColorSelected(this.mSelectedColor);
        }

        /// <summary>
        /// With no subscribers the event is null, so this check prevents a NullReferenceException
        /// and the click then has no further effect.
        /// </summary>
        private void RaiseColorSelected(Color selectedColor)
        {
            if (this.ColorSelected != null)
            {
                ColorSelected(this, new ColorEventArgs(selectedColor));
            }
        }
    }

    /// <summary>
    /// Carries the chosen color to ColorSelected subscribers.
    /// </summary>
    public class ColorEventArgs : EventArgs
    {
        public Color Color { get; set; }

        public ColorEventArgs(Color color)
        {
            this.Color = color;
        }
    }
}
