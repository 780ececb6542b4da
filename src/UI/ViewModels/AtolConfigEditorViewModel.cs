/*
 * Exposes the editor model's data and actions to the view, passing reads, writes and commands
 * straight through to the model.
 */
using System.Collections.Generic;
using AtolPlugin.App.Models;
using AtolPlugin.App.UI.Base;
using AtolPlugin.App.UI.Models;
using AtolRestClient.Common.Enums;

namespace AtolPlugin.App.UI.ViewModels
{
    internal class AtolConfigEditorViewModel : BaseViewModel
    {
        private AtolConfigEditorModel _model;

        /// <summary>
        /// Model must already be set, since every other member reads _model.
        /// </summary>
        public override void InitializeViewModel()
        {
            _model = (AtolConfigEditorModel) Model;
        }

        public List<PaymentListItem> PaymentTypes => _model.PaymentTypes;

        public List<SnoModel> ListSnoModels => _model.ListSnoModels;

        /// <summary>
        /// Writes go straight to the model, which applies this value to the config only in Save.
        /// </summary>
        public Sno SnoSelectedValue
        {
            get => _model.SnoSelectedValue;
            set => _model.SnoSelectedValue = value;
        }

        public IConfig Config => _model.Config;

        /// <summary>
        /// Each read of these command properties creates a new command that calls a single model
        /// method.
        /// </summary>
        public RelayCommand SaveCommand => new RelayCommand(obj =>
        {
            _model.Save();
        }, null);

        public RelayCommand EnableCommand => new RelayCommand(obj =>
        {
            _model.Enable();
        }, null);

        public RelayCommand DisableCommand => new RelayCommand(obj =>
        {
            _model.Disable();
        }, null);
    }
}
