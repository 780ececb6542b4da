/*
 * View contract: non-modal Show, modal ShowDialog with nullable result, and titled messages.
 */
using AtolPlugin.App.UI.Base;

namespace AtolPlugin.App.UI.Base
{
    enum ViewMode
    {
        Show,
        ShowDialog
    }

    public interface IView
    {
        void Show();

        bool? ShowDialog();

        void ShowMessage(string body, string title);
    }
}
