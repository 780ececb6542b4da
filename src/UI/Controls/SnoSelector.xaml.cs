/*
 * Opens the selector's combo box drop-down from a button or from a press anywhere on the grid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AtolPlugin.App.UI.Controls
{
    /// <summary>
    /// Логика взаимодействия для SnoSelector.xaml
    /// </summary>
    public partial class SnoSelector : UserControl
    {
        public SnoSelector()
        {
            InitializeComponent();
        }

        private void ButtonDown_Click(object sender, RoutedEventArgs e)
        {
            snoCombobox.IsDropDownOpen = true;
        }

        private void Grid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            snoCombobox.IsDropDownOpen = true;
            // Marking the tunnelling press as handled stops it from reaching the grid's child
            // elements, including the combo box.
            e.Handled = true;
        }
    }
}
