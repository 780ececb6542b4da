/*
 * Builds one plug-in run for a test. It writes a config file into a fresh temp folder and starts
 * an in-process AtolOnlineServer on a free loopback port. It points the plug-in at that server
 * through the ATOL_BASE_URL environment variable, then builds a FrontHost with a cash and a card
 * payment type and constructs AtolFrontPlugin on it last. The static helpers build products, items
 * and parts whose price, result sum and tax percent agree. NewOrder and CloseOrder register orders
 * on the host. The assembly attribute turns off parallel tests, because the environment variable
 * and the static PluginContext are shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using AtolOnline;
using AtolPlugin;
using AtolPlugin.App.Models;
using AtolRestClient.Common.Enums;
using Newtonsoft.Json;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AtolPlugin.Tests
{
    /// <summary>
    /// The plug-in started through its start class on the host stand-in, with the ATOL Online
    /// stand-in in-process on a free loopback port.
    /// </summary>
    public sealed class PluginRun : IDisposable
    {
        /// <summary>
        /// The GUID in "N" format gives each run its own folder, so runs never read each other's
        /// config file.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "atol-tests-" + Guid.NewGuid().ToString("N"));
        public readonly AtolOnlineServer Atol;
        public readonly FrontHost Host;
        public AtolFrontPlugin Plugin;

        /// <summary>
        /// configure edits the default config before it is written. beforeStart runs after the
        /// payment types are added and before the plug-in exists, for example to add an order that
        /// is already present at start. writeConfig false leaves the folder without a config file.
        /// </summary>
        public PluginRun(Action<Config> configure = null, Action<FrontHost> beforeStart = null, bool writeConfig = true)
        {
            Directory.CreateDirectory(Folder);
            var config = new Config
            {
                Inn = "7701234567", Email = "shop@example.com", Address = "Москва", GroupCode = "group", Login = "login", Pwd = "pwd",
                IsEnabled = true, FFDVersion = FFDVersion.Ffd105,
                SupplierInfoPhone = "+79990000000", SupplierInfoInn = "7707654321", SupplierInfoName = "Поставщик"
            };
            configure?.Invoke(config);
            if (writeConfig)
                File.WriteAllText(Path.Combine(Folder, "atol_config.json"), JsonConvert.SerializeObject(config));

            // Binding to port 0 lets the OS pick a free port. The listener is stopped at once so
            // the server can bind the same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Atol = new AtolOnlineServer(port, "login", "pwd", "group");
            Atol.Start();
            Environment.SetEnvironmentVariable("ATOL_BASE_URL", Atol.BaseUrl);

            Host = new FrontHost(Folder);
            Host.PaymentTypes.Add(new PaymentTypeInfo { Name = "Наличные", Kind = PaymentTypeKind.Cash });
            Host.PaymentTypes.Add(new PaymentTypeInfo { Name = "Карта", Kind = PaymentTypeKind.Card });
            beforeStart?.Invoke(Host);
            // The plug-in is built last, so it starts with the config file, the base URL, the
            // payment types and any orders from beforeStart already in place.
            Plugin = new AtolFrontPlugin(Host);
        }

        /// <summary>
        /// This is a fresh list of what the server has stored so far, for assertions.
        /// </summary>
        public List<StoredReceipt> Receipts => Atol.Receipts.Values.ToList();

        public static Product Product(string name, decimal price, decimal? tax = 20, string unit = "шт") =>
            new Product { Name = name, Price = price, TaxPercent = tax, MeasuringUnitName = unit };

        public static ProductItem Item(string name, decimal price, decimal? tax = 20) =>
            new ProductItem { Product = Product(name, price, tax), ResultSum = price, TaxPercent = tax };

        public static ItemPart Part(string name, decimal price, decimal? tax = 20) =>
            new ItemPart { Product = Product(name, price, tax), Price = price, ResultSum = price, TaxPercent = tax };

        public Order NewOrder(params IOrderItem[] items)
        {
            // The order gets one empty payment item per host payment type, which here means cash,
            // card and any types added in beforeStart.
            var order = new Order
            {
                Items = items.ToList(),
                Payments = Host.PaymentTypes.Select(t => new PaymentItem { Type = t }).ToList()
            };
            Host.AddOrder(order);
            return order;
        }

        public Order CloseOrder(params IOrderItem[] items)
        {
            var order = NewOrder(items);
            Host.CloseOrder(order);
            return order;
        }

        /// <summary>
        /// The plug-in is disposed before the server and the folder it was started with are
        /// removed. The folder is deleted recursively.
        /// </summary>
        public void Dispose()
        {
            Plugin?.Dispose();
            Atol.Dispose();
            Directory.Delete(Folder, true);
        }
    }
}
