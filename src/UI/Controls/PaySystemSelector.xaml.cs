/*
 * Opens the selector's popup from a button click or from a press anywhere on the grid.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AtolPlugin.App.UI.Controls
{
    /// <summary>
    /// Логика взаимодействия для PaySystemSelector.xaml
    /// </summary>
    public partial class PaySystemSelector : UserControl
    {
        public PaySystemSelector()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            popup.IsOpen = true;
        }

        private async void Grid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            popup.IsOpen = true;
            // The popup is held open for 500 ms after the press so it is not closed right away.
            // After that an outside click can close it again.
            popup.StaysOpen = true;
            await Task.Delay(500);
            popup.StaysOpen = false;
        }
    }
}
