/*
 * Serves as the base for models bound to a view model. It raises property changes on itself and
 * forwards each one to the linked view model. It lets subclasses raise a message event carrying a
 * body and a title. It can also close the linked view as a window. BaseViewModel.SetModel assigns
 * the view model link.
 */
using Resto.Front.Api;
using Resto.Front.Api.UI;
using System;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using System.ComponentModel;

namespace AtolPlugin.App.UI.Base
{
    public abstract class BaseModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Excluded from JSON so serializing the model does not follow the back-link into the view
        /// model and its view.
        /// </summary>
        [JsonIgnore]
        public BaseViewModel ViewModel { get; set; }
        public delegate void MessageHandler(string body, string title);

        public event MessageHandler OnSendMessage;
        protected virtual void SendMessage(string body, string title)
        {
            OnSendMessage?.Invoke(body, title);
        }

        internal virtual void Run()
        {

        }

        protected void Close()
        {
            // This throws if ViewModel is unset or its View is not a Window. Dispatcher.Invoke
            // runs Close on the window's own thread.
            var window = (Window)ViewModel.View;
            window.Dispatcher.Invoke(new Action(() => {
                window.Close();
            }));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
            // The same name is raised on the view model too, so bindings against the view model
            // also see model property changes.
            ViewModel?.OnPropertyChanged(prop);
        }
    }
}
