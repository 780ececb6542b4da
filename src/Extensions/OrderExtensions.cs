using Ninject;
using Ninject.Parameters;
using Resto.Front.Api.Data.Orders;
using AtolPlugin.App.Models;
using Newtonsoft.Json;
using AtolRestClient.Common.Models;

namespace AtolPlugin.App.Extensions
{
    public static class OrderExtensions
    {
        /// <summary>
        /// Orders without plugin data read as a fresh object, so this is false and the Uuids are
        /// null.
        /// </summary>
        public static bool WasProcessed(this IOrder order)
        {
            var data = GetExternalData(order);
            return data.WasProcessed;
        }

        public static string GetCheckUuid(this IOrder order)
        {
            var data = GetExternalData(order);
            return data.Uuid;
        }

        public static string GetRefundCheckUuid(this IOrder order)
        {
            var data = GetExternalData(order);
            return data.RefundUuid;
        }

        public static void SetWasProcessed(this IOrder order)
        {
            var data = GetExternalData(order);
            data.WasProcessed = true;

            var json = JsonConvert.SerializeObject(data);

            // Each setter reads, changes and rewrites the whole JSON, so the other fields are
            // kept.
            order.SetExternalData(Plugin.PubllicId, json);
        }

        public static IOrder SetCheckUuid(this IOrder order, string uuid)
        {
            var data = GetExternalData(order);
            data.Uuid = uuid;

            var json = JsonConvert.SerializeObject(data);

            return order.SetExternalData(Plugin.PubllicId, json);
        }

        public static IOrder SetRefundCheckUuid(this IOrder order, string uuid)
        {
            var data = GetExternalData(order);
            data.RefundUuid = uuid;

            var json = JsonConvert.SerializeObject(data);

            return order.SetExternalData(Plugin.PubllicId, json);
        }

        private static OrderExternalData GetExternalData(IOrder order)
        {
            var stringData = order.GetExternalData(Plugin.PubllicId);

            if (string.IsNullOrEmpty(stringData))
                return new OrderExternalData();

            return JsonConvert.DeserializeObject<OrderExternalData>(stringData);
        }
    }
}
