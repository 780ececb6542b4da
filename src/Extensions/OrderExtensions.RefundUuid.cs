/*
 * Reads and writes the refund check uuid kept in the order's external data, which is a JSON
 * OrderExternalData record stored under the plugin's public id.
 */
using Ninject;
using Resto.Front.Api.Data.Orders;
using AtolPlugin.App.Models;
using Newtonsoft.Json;
using AtolRestClient.Common.Models;

namespace AtolPlugin.App.Extensions
{
    public static partial class OrderExtensions
    {
        public static string GetRefundCheckUuid(this IOrder order)
        {
            var data = GetExternalData(order);
            return data.RefundUuid;
        }

        public static IOrder SetRefundCheckUuid(this IOrder order, string uuid)
        {
            var data = GetExternalData(order);
            data.RefundUuid = uuid;

            var json = JsonConvert.SerializeObject(data);

            // The whole record is serialized back, so Uuid and WasProcessed keep their stored
            // values, and the order returned by SetExternalData is passed on.
            return order.SetExternalData(Plugin.PublicId, json);
        }

        private static OrderExternalData GetExternalData(IOrder order)
        {
            var stringData = order.GetExternalData(Plugin.PublicId);

            // Missing or empty data yields a fresh record with null uuids.
            if (string.IsNullOrEmpty(stringData))
                return new OrderExternalData();

            return JsonConvert.DeserializeObject<OrderExternalData>(stringData);
        }
    }
}
