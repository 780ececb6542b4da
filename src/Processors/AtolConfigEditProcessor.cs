/*
 * Adds a host button that opens the Atol configuration editor as a modal dialog, and removes the
 * button on Dispose.
 */
using System;
using System.Threading;
using AtolPlugin.App.UI.Base;
using AtolPlugin.App.UI.Models;
using AtolPlugin.App.UI.ViewModels;
using AtolPlugin.App.UI.Views;
using Resto.Front.Api.UI;

namespace AtolPlugin.App.Processors
{
    internal class AtolConfigEditProcessor : IDisposable
    {
        private readonly IDisposable subscription;

        internal AtolConfigEditProcessor()
        {
            var button = new Button("Конфигурация Атол", Edit);
            // The returned subscription is what removes the button again in Dispose.
            subscription = PluginContext.Integration.AddButton(button);
        }

        private void Edit(IViewManager vm, Resto.Front.Api.IReceiptPrinter printer)
        {
            // The window gets its own STA thread, which WPF windows require, and Join blocks the
            // button's caller until that thread ends.
            var thread = new Thread(() =>
            {
                try
                {
                    MvvmFactory.CreateWindow(new AtolConfigEditorModel(),
                        new AtolConfigEditorViewModel(),
                        new AtolConfigEditorView(vm),
                        ViewMode.ShowDialog);
                }
                catch (Exception e)
                {
                    // Errors are only logged, so a failing editor does not reach the host's button
                    // handler.
                    PluginContext.Logger.Error(e, e.Message);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
        }

        public void Dispose()
        {
            subscription.Dispose();
        }
    }
}
