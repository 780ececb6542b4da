/*
 * Lists every payment type known to the terminal by name and pre-selects those named in the
 * config's ActivePaymentTypes.
 */
using AtolPlugin.App.Models;
using AtolPlugin.App.UI.Models;
using System.Collections.Generic;
using System.Linq;

namespace AtolPlugin.App.Helpers
{
    public class PaymentListCreator
    {
        internal static List<PaymentListItem> GetList(IConfig config)
        {
            var paymentTypeList = PluginContext.Operations.GetPaymentTypes()
                .Select(p => new PaymentListItem
                {
                    ItemValue = p.Name
                }).ToList();

            paymentTypeList
                .Where(p => config.ActivePaymentTypes?.Contains(p.ItemValue) ?? false)
                .ToList()
                .ForEach(p => p.IsSelected = true);

            return paymentTypeList;
        }
    }
}
