/*
 * Binds a model and a view in one call and raises property-changed notifications, which the linked
 * model also triggers.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AtolPlugin.App.UI.Base
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public BaseModel Model { get; private set; }

        public IView View { get; private set; }

        public void SetModel(BaseModel model, IView view)
        {
            Model = model;
            // The back-link lets the model forward changes and close the view. InitializeViewModel
            // runs last, so overrides see both Model and View already set.
            Model.ViewModel = this;
            View = view;
            InitializeViewModel();
        }

        public virtual void InitializeViewModel()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
    }
}
