/*
 * Runs each scenario through PluginRun, which joins the in-memory FrontHost with the plug-in, then
 * checks what reached run.Receipts and the host's Output lines. The tests act only as the front
 * end would: they add and close orders, storno them, press buttons, and call the resend worker's
 * Elapsed by hand. They cover the buttons added on start and removed on dispose, v4 and v5 sell
 * receipts, refunds on storno, the queue of receipts to resend, and the print button's fiscal data
 * and its error popups.
 */
using System;
using System.Linq;
using AtolPlugin.App.Extensions;
using AtolPlugin.App.Models;
using AtolPlugin.App.Workers;
using AtolRestClient.Common.Enums;
using Awesome.Iiko.Cache;
using Resto.Front.Api.Host;
using Xunit;

namespace AtolPlugin.Tests
{
    /// <summary>
    /// One test a job of shared/JOBS.md, each through the plug-in's start class.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void StartAddsButtonsAndDisposeRemovesEverything()
        {
            // Each test wraps PluginRun in using, so its Dispose runs even when an assertion
            // throws.
            using (var run = new PluginRun())
            {
                Assert.Equal(new[] { "Конфигурация Атол" }, run.Host.Buttons.Select(b => b.Caption));
                Assert.Equal(new[] { "Распечатать чек" }, run.Host.ClosedOrderButtons.Select(b => b.Caption));

                // After Dispose, closing an order must send nothing, so the order-changed
                // subscription must be gone along with the buttons.
                run.Plugin.Dispose();
                run.CloseOrder(PluginRun.Item("Чай", 100));

                Assert.Empty(run.Host.Buttons);
                Assert.Empty(run.Host.ClosedOrderButtons);
                Assert.Empty(run.Receipts);
            }
        }

        [Fact]
        public void ClosedOrderIsFiscalizedAsV4Receipt()
        {
            using (var run = new PluginRun())
            {
                var pizza = PluginRun.Item("Пицца", 500);
                pizza.Amount = 2;
                pizza.ResultSum = 1000;
                pizza.AssignedModifiers = new[] { PluginRun.Part("Сыр", 50) };
                var service = new ServiceItem { Service = PluginRun.Product("Доставка", 100), Price = 100, ResultSum = 100, TaxPercent = 20 };
                var compound = new CompoundItem { PrimaryComponent = PluginRun.Part("Половина А", 110, 10), SecondaryComponent = PluginRun.Part("Половина Б", 220, 10) };

                var order = run.NewOrder(pizza, service, compound);
                // Payments are set before CloseOrder so the receipt built on closing sees them;
                // 480 + 1000 gives the 1480 total checked below.
                order.Payments = new[] { new PaymentItem { Type = run.Host.PaymentTypes[0], Sum = 480 }, new PaymentItem { Type = run.Host.PaymentTypes[1], Sum = 1000 } };
                run.Host.CloseOrder(order);

                var stored = Assert.Single(run.Receipts);
                Assert.Equal(("v4", "sell"), (stored.Version, stored.Operation));
                var receipt = stored.Document["receipt"];
                // In v4 the compound item is split, so each half appears as its own position after
                // the pizza, its cheese and the delivery.
                Assert.Equal(new[] { "Пицца", "Сыр", "Доставка", "Половина А", "Половина Б" }, receipt["items"].Select(i => (string)i["name"]));
                // The cheese modifier is expected with quantity 2, the amount of the pizza it is
                // assigned to, not 1.
                Assert.Equal(new[] { 2m, 2m, 1m, 1m, 1m }, receipt["items"].Select(i => (decimal)i["quantity"]));
                Assert.Equal("service", (string)receipt["items"][2]["payment_object"]);
                Assert.All(receipt["items"], i => Assert.Equal("7707654321", (string)i["supplier_info"]["inn"]));
                Assert.Equal(1480m, (decimal)receipt["total"]);
                // vat10 is the 10% share inside the halves' 110 + 220 = 330, which is 330 × 10 /
                // 110 = 30.00; vat20 is the 20% share inside the other 1150 of the 1480, which is
                // 1150 × 20 / 120 = 191.67 after rounding.
                Assert.Equal(new[] { "vat10:30.00", "vat20:191.67" }, receipt["vats"].Select(v => $"{v["type"]}:{(decimal)v["sum"]:0.00}"));
                Assert.Equal(new[] { (0, 480m), (1, 1000m) }, receipt["payments"].Select(p => ((int)p["type"], (decimal)p["sum"])));
                // The uuid the receipt was stored under must be readable back from the order.
                Assert.Equal(stored.Uuid, order.GetCheckUuid());
            }
        }

        [Fact]
        public void FfdOtherThan105SendsV5ReceiptWithCompoundAsOnePosition()
        {
            using (var run = new PluginRun(config => config.FFDVersion = FFDVersion.Ffd12))
            {
                var compound = new CompoundItem
                {
                    Amount = 2,
                    PrimaryComponent = PluginRun.Part("Половина А", 100),
                    SecondaryComponent = PluginRun.Part("Половина Б", 50),
                    CommonModifiers = new[] { PluginRun.Part("Соус", 20) },
                    AvailableCommonSimpleModifiers = new[] { new FixedModifier { Product = PluginRun.Product("Сыр на выбор", 30) } }
                };
                var service = new ServiceItem { Service = PluginRun.Product("Доставка", 100), Price = 100, ResultSum = 100, TaxPercent = 20 };

                run.CloseOrder(compound, service);

                var stored = Assert.Single(run.Receipts);
                Assert.Equal("v5", stored.Version);
                // The compound becomes one position. Its price is 100 + 50 + 20 = 170 from both
                // halves and the chosen sauce, leaving out the 30 of the modifier that is only on
                // offer, and its sum is 170 × 2 = 340. payment_object is a number in v5, where v4
                // gave the word service.
                Assert.Equal(new[] { (170m, 340m, 1), (100m, 100m, 4) },
                    stored.Document["receipt"]["items"].Select(i => ((decimal)i["price"], (decimal)i["sum"], (int)i["payment_object"])));
            }
        }

        [Fact]
        public void StornoRegistersRefundReceipt()
        {
            using (var run = new PluginRun())
            {
                var order = run.NewOrder(PluginRun.Item("Чай", 100));

                // The order was only added, never closed, yet a storno must still send a refund
                // receipt.
                run.Host.StornoOrder(order);

                var stored = Assert.Single(run.Receipts);
                // The refund's external_id is the order id with _refund appended, and the host's
                // notification names the refund's uuid.
                Assert.Equal(("sell_refund", order.Id + "_refund"), (stored.Operation, (string)stored.Document["external_id"]));
                Assert.Contains($"[notification] Плагин Атол: Чек отмены заказа отправлен на фискализацию. Uuid {stored.Uuid}", run.Host.Output);
            }
        }

        [Fact]
        public void WorkerResendsQueuedReceiptsAnHourOldAndKeepsTheRest()
        {
            using (var run = new PluginRun())
            {
                var refund = run.NewOrder(PluginRun.Item("Чай", 100));
                var recent = run.NewOrder(PluginRun.Item("Кофе", 150));
                var unsent = run.NewOrder(PluginRun.Item("Сок", 120));
                // The queue is reached through the PluginContext type itself, so it outlives any
                // single plug-in instance.
                var queue = PluginContext.CheckDataQueue;
                // A refund last sent an hour ago and a sale just sent; only the first is due for
                // resending.
                queue.Enqueue(new CheckData { SellData = refund.GetSellData(true), IsRefund = true, LastSendDateTime = DateTime.Now.AddHours(-1) });
                queue.Enqueue(new CheckData { SellData = recent.GetSellData(), LastSendDateTime = DateTime.Now });

                // Elapsed is called by hand, so each pass runs once at a known point.
                new RegisterCheckWorker(false).Elapsed();

                Assert.Equal("sell_refund", Assert.Single(run.Receipts).Operation);

                // With run.Atol disposed the two-hour-old sale cannot be sent, so this pass must
                // keep it queued.
                run.Atol.Dispose();
                queue.Enqueue(new CheckData { SellData = unsent.GetSellData(), LastSendDateTime = DateTime.Now.AddHours(-2) });
                new RegisterCheckWorker(false).Elapsed();
                run.Plugin.Dispose();

                // A fresh plug-in over the same host must see the queue as it was left: the recent
                // sale first, then the failed one. The failed one is still a v4 SellData, but its
                // LastSendDateTime has moved to the failed attempt, and the sent refund is gone.
                run.Plugin = new AtolFrontPlugin(run.Host);
                Assert.Equal(recent.Id, PluginContext.CheckDataQueue.Dequeue().OrderId);
                var left = PluginContext.CheckDataQueue.Dequeue();
                Assert.Equal(unsent.Id, left.OrderId);
                Assert.IsType<AtolRestClient.ClientV4.Model.SellDataV4>(left.SellData);
                Assert.True(left.LastSendDateTime > DateTime.Now.AddMinutes(-1));
                Assert.Null(PluginContext.CheckDataQueue.Peek());
            }
        }

        [Fact]
        public void PrintButtonPrintsFiscalDataOfTheReceipt()
        {
            using (var run = new PluginRun())
            {
                var order = run.CloseOrder(PluginRun.Item("Чай", 123));
                var stored = Assert.Single(run.Receipts);

                run.Host.PressButtonOnClosedOrder("Распечатать чек", order);

                // Print writes the whole markup as one output entry, so after the press it is the
                // last one.
                var printed = run.Host.Output.Last();
                Assert.StartsWith("[print]", printed);
                Assert.Contains("ИТОГО: 123", printed);
                Assert.Contains($"ФН: {AtolOnline.AtolOnlineServer.FnNumber}", printed);
                Assert.Contains($"ФД: {stored.FiscalDocumentNumber}", printed);
                // The fiscal sign is taken from the printed ФП line, since the test has no other
                // copy of it, and must appear again in the QR code.
                var fp = printed.Split('\n').Single(l => l.StartsWith("ФП: ")).Substring(4);
                Assert.Contains($"<qrcode size=\"small\" correction=\"medium\">https://ofd.example/receipt?t=", printed);
                // The parameters are joined by &amp; because the markup is XML, whose text is
                // escaped when written out; s is the total with two decimals.
                Assert.Contains($"&amp;s=123.00&amp;fn={AtolOnline.AtolOnlineServer.FnNumber}&amp;i={stored.FiscalDocumentNumber}&amp;fp={fp}&amp;n=1</qrcode>", printed);
            }
        }

        [Fact]
        public void PrintButtonShowsWhyItCannotPrint()
        {
            using (var run = new PluginRun())
            {
                var notFiscalized = run.NewOrder(PluginRun.Item("Чай", 100));
                var beingSent = run.NewOrder(PluginRun.Item("Кофе", 100));
                beingSent.SetWasProcessed();
                var fiscalized = run.CloseOrder(PluginRun.Item("Сок", 100));
                run.Atol.Dispose();

                // One popup each, in press order: for a receipt never sent, for a send marked in
                // progress by SetWasProcessed, and for a fiscalized order pressed after run.Atol
                // is disposed.
                foreach (var order in new[] { notFiscalized, beingSent, fiscalized })
                    run.Host.PressButtonOnClosedOrder("Распечатать чек", order);

                Assert.Equal(new[]
                {
                    "[error popup] Нельзя распечатать чек. Чек не фискализировался в Атол.",
                    "[error popup] Идет фискализация чека. Повторите попытку, позже",
                    "[error popup] Сервер недоступен"
                }, run.Host.Output.Where(l => l.StartsWith("[error popup]")));
            }
        }
    }
}
