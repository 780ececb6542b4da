/*
 * Adds a print button to the closed order view that fetches the order's registered check from ATOL
 * and prints it. A click first requires that the plugin processed the order and that a check uuid
 * is stored on it. It then requests the check and prints its totals, its fiscal attributes and a
 * QR code built from the OFD receipt URL. Problems become error popups, exceptions are only
 * logged, and disposing removes the button.
 */
using System;
using System.Text;
using System.Xml.Linq;
using AtolPlugin.App.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using AtolRestClient.Common.Models;

namespace AtolPlugin.App.Processors
{
    internal class PrintCheckProcessor : IDisposable
    {
        private readonly IDisposable subscription;

        internal PrintCheckProcessor()
        {
            subscription = PluginContext.Integration.AddButtonOnClosedOrderView(new ButtonOnClosedOrderView("Распечатать чек", PrintCheck));
        }

        private static void PrintCheck(IOrder order, ICashRegisterInfo cashRegisterInfo, IViewManager viewManager)
        {
            try
            {
                // Orders the plugin never handled have no check to print.
                if (!order.WasProcessed())
                {
                    viewManager.ShowErrorPopup("Нельзя распечатать чек. Чек не фискализировался в Атол.");
                    return;
                }

                var checkUuid = order.GetCheckUuid();
                // A processed order without a uuid is treated as still being registered, and the
                // message asks the cashier to retry later.
                if (checkUuid != null)
                {
                    var response = PluginContext.AtolClient.GetCheck(checkUuid);
                    // Payload is null when the response carries no check data, which leads to the
                    // error popup below.
                    var checkInformation = response.Data?.Payload;

                    if (checkInformation != null)
                    {
                        // The QR code element comes from OfdReceiptUrl via GetQrCode and is
                        // appended after the text lines.
                        var document = new XElement("left",
                            new XElement("center", "Кассовый чек"),
                            new XElement("np"),
                            new XElement("split", CreateMessage(response.Data)),
                            new XElement("np"),
                            new XElement("split", "QR-код чека:"),
                            checkInformation.OfdReceiptUrl.GetQrCode());

                        PluginContext.Operations.Print(document);
                    }
                    else
                    {
                        // Message priority: ATOL's own error text first, then a zero status code
                        // taken as an unreachable server, then the transport exception, then a
                        // generic text.
                        var errorMessage = response.Data?.AtolError != null
                            ? response.Data?.AtolError.Text
                            : response.StatusCode == 0
                                ? "Сервер недоступен"
                                : response.ErrorException != null
                                    ? response.ErrorException.Message
                                    : "Ошибка при попытке запросить чек";

                        viewManager.ShowErrorPopup(errorMessage);
                    }
                }
                else
                {
                    viewManager.ShowErrorPopup("Идет фискализация чека. Повторите попытку, позже");
                }

            }
            catch (Exception exception)
            {
                // Exceptions reach only the log, and the cashier sees no popup for them.
                PluginContext.Logger.Error(exception, exception.Message);
            }
        }

        private static string CreateMessage(Check check)
        {
            return new StringBuilder()
                .AppendLine($"ИТОГО: {check.Payload.Total}")
                .AppendLine($"Сайт ФНС: {check.Payload.FnsSite}")
                .AppendLine($"Дата: {check.Payload.ReceiptDatetime}")
                .AppendLine($"ФН: {check.Payload.FnNumber}")
                .AppendLine($"ФП: {check.Payload.FiscalDocumentAttribute}")
                .AppendLine($"ФД: {check.Payload.FiscalDocumentNumber}")
                .ToString();
        }

        public void Dispose()
        {
            subscription.Dispose();
        }
    }
}
