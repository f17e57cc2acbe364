/*
 * A popup that shows the message passed to its constructor in an error text block. Both buttons
 * close it, and dragging the title bar with the left button held moves the window.
 */
using NemoClient.ViewModel;
using VellaLix.Service;
using System.Windows;
using System.Windows.Input;

namespace NemoClient.View.PopupWindows
{
    /// <summary>
    /// ProxyTestFeedBack.xaml 的交互逻辑
    /// </summary>
    public partial class ProxyTestFeedBack : Window
    {
        public ProxyTestFeedBack(string msg)
        {
            InitializeComponent();
            tbErrorInfo.Text = msg;
        }

        private void Break_Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();

        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }
}
