/*
 * Per-order JSON record kept in the order's external data under the plugin's id.
 */
namespace AtolPlugin.App.Models
{
    public class OrderExternalData
    {
        public string Uuid { get; set; }

        public string RefundUuid { get; set; }

        public bool WasProcessed { get; set; }
    }
}
