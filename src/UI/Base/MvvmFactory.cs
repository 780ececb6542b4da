/*
 * Wires a model, view model and view together, routes model messages to the view and shows it.
 */
using System.Windows;
using AtolPlugin.App.UI.Base;

namespace AtolPlugin.App.UI.Base
{
    internal class MvvmFactory
    {
        public static void CreateWindow(BaseModel model, BaseViewModel viewModel, IView view, ViewMode viewMode)
        {
            // The view must be a Window; otherwise the cast yields null and setting DataContext
            // throws.
            viewModel.SetModel(model, view);
            (view as Window).DataContext = viewModel;
            model.OnSendMessage += (string body, string title) =>
            {
                view.ShowMessage(body, title);
            };
            if (viewMode == ViewMode.Show)
            {
                view.Show();
            }
            if (viewMode == ViewMode.ShowDialog)
            {
                view.ShowDialog();
            }

            // Run is called only after Show or ShowDialog returns.
            model.Run();
        }
    }
}
