/*
 * Sends a refund check to ATOL for each order storno notification while the plugin is enabled,
 * retrying up to ten times and queuing the refund on failure. Exceptions are logged and swallowed,
 * and disposing ends the subscription.
 */
using System;
using AtolPlugin.App.Extensions;
using AtolPlugin.App.Helpers;
using AtolPlugin.App.Models;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Extensions;

namespace AtolPlugin.App.Handlers.IikoNotifications
{
    public class OrderStorningHandler : IDisposable
    {
        private readonly IDisposable subscription;

        internal OrderStorningHandler()
        {
            subscription = PluginContext.Notifications
                .SubscribeOnOrderStorning(OrderStorningHandle);
        }

        private void OrderStorningHandle(IOrder order)
        {
            try
            {
                // With the plugin disabled, a storno passes without any check or queue entry.
                if (!PluginContext.Config.IsEnabled)
                {
                    return;
                }

                var sellData = order.GetSellData(isRefund: true);

                var isResult = RegisterCheckHelper.Register(
                    sellData: order.GetSellData(isRefund: true),
                    tryCount: 10,
                    isRefund: true);

                if (!isResult)
                {
                    // IsRefund marks the queued entry as a refund, so CheckData.OrderId reads the
                    // order id from the part of ExternalId before the first underscore.
                    PluginContext.CheckDataQueue.Enqueue(new CheckData
                    {
                        SellData = sellData,
                        IsRefund = true,
                        LastSendDateTime = DateTime.Now
                    });
                }
            }
            catch (Exception exception)
            {
                PluginContext.Logger.Error(exception, exception.Message);
            }
        }

        public void Dispose()
        {
            subscription.Dispose();
        }
    }
}
