// Example host: does the front end's part with the host stand-in. It starts the plug-in, closes each
// order of the orders file, presses "Распечатать чек" for it, reverses the orders the file marks,
// then waits for a line on standard input (or its end) and disposes the plug-in.
// Usage: ExampleHost.exe <folder with atol_config.json> <orders file>
using System;
using System.IO;
using System.Linq;
using AtolPlugin;
using Newtonsoft.Json.Linq;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Host;

namespace ExampleHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Exit code 2 means a wrong argument count; 0 is returned only after the plug-in has
            // been disposed.
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: ExampleHost.exe <folder> <orders file>");
                return 2;
            }

            var host = new FrontHost(Path.GetFullPath(args[0]));
            var file = JObject.Parse(File.ReadAllText(args[1]));
            // Customers and payment types go into the host before the plug-in is created, and
            // ReadOrder later finds each payment's type by name among them; a missing customers,
            // paymentTypes or orders array makes Select throw.
            host.Customers.AddRange(file["customers"].Select(c => new Customer { Id = (Guid)c["id"], Value = (string)c["email"] }));
            host.PaymentTypes.AddRange(file["paymentTypes"].Select(p => new PaymentTypeInfo { Name = (string)p["name"], Kind = p["kind"].ToObject<PaymentTypeKind>() }));

            // The using block also disposes the plug-in when reading or processing an order
            // throws, for example on an unknown item type.
            using (new AtolFrontPlugin(host))
            {
                // ToList runs ReadOrder once per order, so the reversal pass below works on these
                // same orders; a storno that is missing, null or false leaves an order unreversed.
                var orders = file["orders"].Select(o => (Order: ReadOrder(host, o), Storno: (bool?)o["storno"] == true)).ToList();
                foreach (var (order, _) in orders)
                {
                    // Orders come in after the start: those present at the start are not fiscalized.
                    host.AddOrder(order);
                    Console.WriteLine($"Order {order.Id} closed");
                    host.CloseOrder(order);
                    host.PressButtonOnClosedOrder("Распечатать чек", order);
                }

                // Reversals start only after every order has been closed and printed, and they
                // follow the file's order.
                foreach (var (order, _) in orders.Where(o => o.Storno))
                {
                    Console.WriteLine($"Order {order.Id} reversed");
                    host.StornoOrder(order);
                }

                Console.WriteLine("Press Enter to unload the plug-in");
                Console.ReadLine();
            }

            return 0;
        }

        /// <summary>
        /// An order without a customer gets an empty customer list; a payment whose type matches no
        /// payment type's name makes First throw InvalidOperationException.
        /// </summary>
        private static Order ReadOrder(FrontHost host, JToken o) => new Order
        {
            Id = (Guid)o["id"],
            CustomerIds = o["customer"] == null ? new Guid[0] : new[] { (Guid)o["customer"] },
            Payments = o["payments"].Select(p => new PaymentItem { Type = host.PaymentTypes.First(t => t.Name == (string)p["type"]), Sum = (decimal)p["sum"] }).ToList(),
            Items = o["items"].Select(ReadItem).ToList()
        };

        private static Resto.Front.Api.Data.Orders.IOrderItem ReadItem(JToken i)
        {
            var amount = (decimal?)i["amount"] ?? 1m;
            switch ((string)i["type"])
            {
                // Modifiers take the item's amount: price 120 with amount 2 gives ResultSum 240,
                // and a modifier priced 15 on it gives 30.
                case "product":
                    return new ProductItem
                    {
                        Product = ReadProduct(i),
                        Amount = amount,
                        ResultSum = (decimal)i["price"] * amount,
                        TaxPercent = (decimal?)i["tax"],
                        AssignedModifiers = (i["modifiers"] ?? new JArray()).Select(m => ReadPart(m, amount)).ToList()
                    };
                case "service":
                    // A service has no amount: Price and ResultSum are both the listed price,
                    // whatever amount the item gives.
                    return new ServiceItem { Service = ReadProduct(i), Price = (decimal)i["price"], ResultSum = (decimal)i["price"], TaxPercent = (decimal?)i["tax"] };
                // The first component is required and a second is optional; any components past
                // the second are ignored.
                case "compound":
                    return new CompoundItem
                    {
                        Amount = amount,
                        PrimaryComponent = ReadPart(i["components"][0], amount),
                        SecondaryComponent = i["components"].Count() > 1 ? ReadPart(i["components"][1], amount) : null
                    };
                default:
                    throw new InvalidDataException($"Unknown item type {i["type"]}");
            }
        }

        private static ItemPart ReadPart(JToken p, decimal amount) => new ItemPart
        {
            Product = ReadProduct(p),
            Price = (decimal)p["price"],
            ResultSum = (decimal)p["price"] * amount,
            TaxPercent = (decimal?)p["tax"]
        };

        /// <summary>
        /// Price is required, while a missing unit becomes шт and a missing tax stays null.
        /// </summary>
        private static Product ReadProduct(JToken p) => new Product
        {
            Name = (string)p["name"],
            Price = (decimal)p["price"],
            MeasuringUnitName = (string)p["unit"] ?? "шт",
            TaxPercent = (decimal?)p["tax"]
        };
    }
}
