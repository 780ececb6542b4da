/*
 * Settings editor window that sends text entry and messages through the host's view manager.
 * Pressing a text box opens the host keyboard with a caption chosen from the box name, and the
 * result replaces the box's text. The window minimizes while a host popup or keyboard is shown and
 * restores afterwards. Separate buttons clear the INN, email and address boxes.
 */
using AtolPlugin.App.UI.Base;
using Resto.Front.Api.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AtolPlugin.App.UI.Views
{
    /// <summary>
    /// Логика взаимодействия для AtolConfigEditorView.xaml
    /// </summary>
    public partial class AtolConfigEditorView : Window, IView
    {
        private readonly IViewManager _viewManager;

        public AtolConfigEditorView(IViewManager vm)
        {
            _viewManager = vm;
            InitializeComponent();
        }
        public void ShowMessage(string body, string title)
        {
            WindowState = WindowState.Minimized; // Дополнительное сокрытие от предыдущего окна
            // The window is restored to normal as soon as ShowOkPopup returns.
            _viewManager.ShowOkPopup(title, body);
            WindowState = WindowState.Normal;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ClearInnTextBoxButton_Click(object sender, RoutedEventArgs e)
        {
            innTextBox.Text = null;
        }

        private void ClearEmailTextBoxButton_Click(object sender, RoutedEventArgs e)
        {
            emailTextBox.Text = null;
        }

        private void ClearAddressTextBoxButton_Click(object sender, RoutedEventArgs e)
        {
            addressTextBox.Text = null;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void TextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            WindowState = WindowState.Minimized;

            // The sender must be a TextBox; the cast throws otherwise.
            var name = ((TextBox)sender).Name;
            var text = ((TextBox)sender).Text;
            string title;
            switch (name)
            {
                case "loginTextBox": title = "Логин"; break;
                case "pwdTextBox": title = "Пароль"; break;
                case "groupCodeTextBox": title = "Код группы"; break;
                case "emailTextBox": title = "Email"; break;
                case "addressTextBox": title = "Адрес оплаты"; break;
                case "innTextBox": title = "ИНН"; break;
                // Unknown box names become the caption as they are, e.g. a box named fooTextBox is
                // shown with the caption fooTextBox.
                default: title = name; break;
            }

            // A null result leaves the previous text in place, while an empty string replaces it.
            var res = _viewManager.ShowKeyboard(title, text, false);
            ((TextBox)sender).Text = res ?? text;
            WindowState = WindowState.Normal;
        }
    }
}
