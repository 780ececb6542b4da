/*
 * Watches order changes and sends each newly closed, not yet processed, non-delivery order to ATOL
 * as a sell check. Orders that already existed when the handler was built are ignored. Each
 * accepted order is marked processed and registered with up to ten tries. If registration returns
 * false, it is put on the shared check queue. Disposing ends the subscription.
 */
using AtolPlugin.App.Extensions;
using AtolPlugin.App.Helpers;
using AtolPlugin.App.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using System;
using System.Linq;
using System.Reactive.Linq;
using AtolRestClient.Common.Models;

namespace AtolPlugin.App.Handlers.IikoNotifications
{
    public class OrderChangedHandler : IDisposable
    {
        private readonly IDisposable subscription;

        internal OrderChangedHandler()
        {
            // Snapshot of order ids at construction, so orders created before then are skipped
            // even if they close later.
            var oldOrdersGuids = PluginContext.Operations.GetOrders().Select(o => o.Id).ToHashSet();

            subscription = PluginContext.Notifications.OrderChanged
                .Where(item => item.Entity is IDeliveryOrder == false)
                .Where(item => item.Entity.Status == OrderStatus.Closed && !item.Entity.WasProcessed())
                .Where(item => !oldOrdersGuids.Contains(item.Entity.Id))
                .Subscribe(OrderChangedHandle);
        }

        private void OrderChangedHandle(EntityChangedEventArgs<IOrder> arg)
        {
            try
            {
                if (!PluginContext.Config.IsEnabled)
                {
                    return;
                }

                // Marked before registering, so further change notifications for the same closed
                // order are filtered out even while its check waits in the queue.
                arg.Entity.SetWasProcessed();
                var sellData = arg.Entity.GetSellData(isRefund: false);

                var isResult = RegisterCheckHelper.Register(
                    sellData: sellData,
                    tryCount: 10,
                    isRefund: false);

                if (!isResult)
                {
                    PluginContext.CheckDataQueue.Enqueue(new CheckData
                    {
                        SellData = sellData,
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
