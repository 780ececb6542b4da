/*
 * Backs the Atol configuration editor by editing a clone of the shared config, so changes stay
 * local until Save. The SNO choice and the payment types ticked in the list are kept apart from
 * the clone and merged in at Save. Save copies the chosen fields onto the shared config and writes
 * it to the config path as indented JSON. It then reports success and closes; on failure it shows
 * an error and logs it.
 */
using System;
using System.Linq;
using AtolPlugin.App.Helpers;
using AtolPlugin.App.Models;
using AtolPlugin.App.UI.Base;
using AtolRestClient.Common.Enums;
using AtolRestClient.Common.Extensions;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;

namespace AtolPlugin.App.UI.Models
{
    internal class AtolConfigEditorModel : BaseModel
    {
        public List<PaymentListItem> PaymentTypes { get; set; }

        public List<SnoModel> ListSnoModels { get; set; }

        public Sno SnoSelectedValue { get; set; }

        public IConfig Config { get; set; }

        public AtolConfigEditorModel()
        {
            // If loading fails the error is only logged, and properties not yet set stay null.
            try
            {
                Config = PluginContext.Config.CloneObject<AtolPlugin.App.Models.Config>();
                SnoSelectedValue = Config.Sno;
                ListSnoModels = ListSnoModelCreator.GetList();
                PaymentTypes = PaymentListCreator.GetList(Config);
            }
            catch (Exception e)
            {
                PluginContext.Logger.Error(e, e.Message);
            }
        }

        internal void Enable()
        {
            Config.IsEnabled = true;
            // An empty property name tells WPF bindings that every property changed, so the whole
            // view refreshes.
            ViewModel.OnPropertyChanged(string.Empty);
        }

        internal void Disable()
        {
            Config.IsEnabled = false;
            ViewModel.OnPropertyChanged(string.Empty);
        }

        internal void Save()
        {
            try
            {
                var configPath = ConfigPathHelper.GetPath();
                // Only ticked rows are kept; with three listed types and two ticked, two values
                // are stored.
                PluginContext.Config.ActivePaymentTypes =
                    PaymentTypes.Where(p => p.IsSelected).Select(p => p.ItemValue).ToList();
                PluginContext.Config.Address = Config.Address;
                PluginContext.Config.CompanyName = Config.CompanyName;
                PluginContext.Config.Email = Config.Email;
                PluginContext.Config.GroupCode = Config.GroupCode;
                PluginContext.Config.Inn = Config.Inn;
                PluginContext.Config.IsEnabled = Config.IsEnabled;
                PluginContext.Config.Login = Config.Login;
                PluginContext.Config.Pwd = Config.Pwd;
                PluginContext.Config.Sno = SnoSelectedValue;
                // The shared config is updated before the file is written, so if the write fails
                // the in-memory config already holds the new values.
                File.WriteAllText(configPath, PluginContext.Config.ToJson(Formatting.Indented));
                SendMessage("Конфигурация сохранена", "");
                Close();
            }
            catch (Exception e)
            {
                SendMessage("Ошибка при попытке сохранить конфигурацию", "Ошибка");
                // Logs the inner exception's message when there is one, otherwise the exception's
                // own.
                PluginContext.Logger.Error((e.InnerException ?? e).Message);
            }
        }
    }

    /// <summary>
    /// One row of the payment type list; ItemValue is what goes into ActivePaymentTypes when the
    /// row is ticked.
    /// </summary>
    internal class PaymentListItem
    {
        public bool IsSelected { get; set; }

        public string ItemValue { get; set; }
    }
}
