using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace NemoClient.View
{
    /// <summary>
    /// Tool bar for annotating received content (AppUIState shows it at the top centre of the
    /// screen): pen colour and width and clear act on the annotation overlay; close removes the
    /// overlay and this menu from this side.
    /// </summary>
    public partial class ContentRecvAnnotationMenu : Window
    {
        public ContentRecvAnnotationMenu()
        {
            InitializeComponent();
        }

        private void colorBtn_Click(object sender, RoutedEventArgs e)
        {
            SolidColorBrush brush = ((Button)sender).Background as SolidColorBrush;
            if (brush != null)
            {
                AppUIState.getIntance().AnnotationWindow.SetPenColor(brush.Color);
            }
        }

        private void widthCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem item = widthCombo.SelectedItem as ComboBoxItem;
            if (item != null && IsLoaded)
            {
                AppUIState.getIntance().AnnotationWindow.SetPenWidth(int.Parse((string)item.Content));
            }
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().AnnotationWindow.ClearAllLines();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().CloseContentRecvAnnotationMenu();
            AppUIState.getIntance().CloseAnnotationWindow();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
