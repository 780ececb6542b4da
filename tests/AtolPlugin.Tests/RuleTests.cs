/*
 * Checks the rules the receipt jobs rely on. The VAT, unit and payment-kind mappings are tested as
 * direct calls. The sending paths run through PluginRun, and the tests check what
 * RegisterCheckHelper.Register returns, what the server stored, what the host printed and what
 * remains in PluginContext.CheckDataQueue. Register's result tells whether the receipt counts as
 * handled. A false result comes back only when the plug-in switches itself off. The tests that
 * touch PluginContext depend on the assembly-wide setting that turns off parallel tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using AtolPlugin.App.Extensions;
using AtolPlugin.App.Helpers;
using AtolPlugin.App.Models;
using AtolPlugin.App.Workers;
using AtolRestClient.ClientV4.Model;
using AtolRestClient.Common.Enums;
using AtolRestClient.Common.Models;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Host;
using Xunit;

namespace AtolPlugin.Tests
{
    /// <summary>
    /// The rules the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// VAT is taken out of a tax-inclusive sum. At 20% on 100 it is 100 * 20 / 120 = 16.666…,
        /// expected as 16.67. At 10% on 110 it is 110 * 10 / 110 = 10. A null percent maps to
        /// VatType.None with zero tax.
        /// </summary>
        [Theory]
        [InlineData(10, 110, VatType.Vat10, 10)]
        [InlineData(20, 100, VatType.Vat20, 16.67)]
        [InlineData(0, 100, VatType.VatZero, 0)]
        [InlineData(null, 100, VatType.None, 0)]
        public void VatIsWorkedOutOfTheSum(int? percent, int sum, VatType type, double tax)
        {
            var vat = IikoToAtolConverters.IikoToAtolVatConverter(percent, sum);

            // Comparing tuples checks the VAT type and the amount in one assertion.
            Assert.Equal((type, (decimal)tax), (vat.VatType, vat.Sum));
        }

        [Fact]
        public void TaxRateOutsideTheKnownOnesAbortsTheReceipt()
        {
            using (var run = new PluginRun())
            {
                // 18% is not one of the rates the mapping knows, so GetSellData is expected to
                // give null rather than a receipt.
                var order = run.NewOrder(PluginRun.Item("Чай", 118, 18));

                Assert.Null(order.GetSellData());
            }
        }

        [Fact]
        public void UnknownUnitGives255()
        {
            // A known unit maps to its code, 11 here. Any unit the mapping does not know falls
            // back to 255.
            Assert.Equal(11, IikoToAtolConverters.IikoToAtolMeasureConverterV5("кг"));
            Assert.Equal(255, IikoToAtolConverters.IikoToAtolMeasureConverterV5("ящик"));
        }

        /// <summary>
        /// Card maps to electronically, and a write-off maps to other.
        /// </summary>
        [Theory]
        [InlineData(PaymentTypeKind.Cash, PaymentType.cash)]
        [InlineData(PaymentTypeKind.Prepay, PaymentType.prepaid)]
        [InlineData(PaymentTypeKind.Card, PaymentType.electronically)]
        [InlineData(PaymentTypeKind.Writeoff, PaymentType.other)]
        public void PaymentKindsAreMapped(PaymentTypeKind kind, PaymentType expected)
        {
            Assert.Equal(expected, IikoToAtolConverters.IikoToAtolPaymentTypeConverter(kind));
        }

        [Fact]
        public void VatTotalsAreKeptApartAndZeroWhenThereAreNone()
        {
            // Each position carries only a sum and a VAT type, which is enough for GetVats in this
            // test.
            Position At(VatType type, decimal sum) => new Position { Sum = sum, Vat = new Vat { VatType = type } };

            var vats = VatsHelper.GetVats(new List<Position> { At(VatType.Vat10, 110), At(VatType.Vat20, 120), At(VatType.Vat10, 220), At(VatType.None, 50) });
            var none = VatsHelper.GetVats(new List<Position> { At(VatType.None, 50) });

            // Worked through: the two Vat10 positions total 330, and 330 * 10 / 110 = 30. The
            // Vat20 position gives 120 * 20 / 120 = 20. The None position adds nothing. Totals
            // stay per type, in the order the types first appear.
            Assert.Equal(new[] { (VatType.Vat10, 30m), (VatType.Vat20, 20m) }, vats.Select(v => (v.VatType, v.Sum)));
            // With only untaxed positions, a single VatZero total of 0 is expected rather than an
            // empty list.
            Assert.Equal(new[] { (VatType.VatZero, 0m) }, none.Select(v => (v.VatType, v.Sum)));
        }

        [Fact]
        public void WrongPasswordSwitchesThePluginOff()
        {
            using (var run = new PluginRun(config => config.Pwd = "wrong"))
            {
                var order = run.NewOrder(PluginRun.Item("Чай", 100));

                // A rejected login makes Register return false and also sets IsEnabled to false in
                // the shared config.
                Assert.False(RegisterCheckHelper.Register(order.GetSellData(), 1));
                Assert.False(PluginContext.Config.IsEnabled);
            }
        }

        [Fact]
        public void ReceiptFailingChecksCountsAsHandledAndIsShown()
        {
            // With no INN, the receipt fails validation before anything is sent. Register still
            // returns true so the receipt is not retried, the server stores nothing, and the error
            // line appears in the host output.
            using (var run = new PluginRun(config => config.Inn = null))
            {
                var order = run.NewOrder(PluginRun.Item("Чай", 100));

                Assert.True(RegisterCheckHelper.Register(order.GetSellData(), 1));
                Assert.Empty(run.Receipts);
                Assert.Contains("[error] Плагин Атол: Ошибка валидации чека: не указан ИНН организации", run.Host.Output);
            }
        }

        [Fact]
        public void RepeatedReceiptCountsAsHandled()
        {
            using (var run = new PluginRun())
            {
                // Closing the order already sends one receipt through the plug-in's handler.
                // Sending the same data again must still count as handled and must not add a
                // second receipt.
                var order = run.CloseOrder(PluginRun.Item("Чай", 100));

                Assert.True(RegisterCheckHelper.Register(order.GetSellData(), 1));
                Assert.Single(run.Receipts);
            }
        }

        /// <summary>
        /// Neither body has the server's own error shape. One is an HTML page and one is JSON with
        /// only a message, and both are sent with status 502.
        /// </summary>
        [Theory]
        [InlineData("<html><body>502 Bad Gateway</body></html>")]
        [InlineData("{\"message\":\"Bad Gateway\"}")]
        public void AnswerThatIsNotAtolsKeepsTheReceiptQueued(string body)
        {
            using (var run = new PluginRun())
            using (var proxy = new HttpListener())
            {
                // The real server is disposed to free its port. A raw HttpListener then takes over
                // the same base URL and answers every request with 502 and the given body. It runs
                // on a background thread so the endless loop does not keep the test process alive.
                run.Atol.Dispose();
                proxy.Prefixes.Add(run.Atol.BaseUrl + "/");
                proxy.Start();
                new Thread(() =>
                {
                    var bytes = Encoding.UTF8.GetBytes(body);
                    while (true)
                    {
                        var context = proxy.GetContext();
                        context.Response.StatusCode = 502;
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                }) { IsBackground = true }.Start();
                var order = run.NewOrder(PluginRun.Item("Чай", 100));
                // The entry is dated two hours back and put straight into the shared queue rather
                // than sent on close.
                PluginContext.CheckDataQueue.Enqueue(new CheckData { SellData = order.GetSellData(), LastSendDateTime = DateTime.Now.AddHours(-2) });

                // One pass of the worker is run directly instead of waiting for its timer.
                new RegisterCheckWorker(false).Elapsed();

                // The same order is still at the head of the queue, so an answer that is not from
                // the server leaves the receipt queued and does not drop it.
                Assert.Equal(order.Id, PluginContext.CheckDataQueue.Peek().OrderId);
            }
        }

        [Fact]
        public void OrdersTheHandlerMustSkipAreNotSent()
        {
            // This order is added in beforeStart, so it already exists before the plug-in starts.
            // Its items are filled in only later.
            var present = new Order();
            // Four cases must produce no receipt: an order present before start, a delivery order,
            // an order already marked as processed, and any close after IsEnabled is turned off.
            using (var run = new PluginRun(beforeStart: host => host.AddOrder(present)))
            {
                present.Items = new[] { PluginRun.Item("Чай", 100) };
                run.Host.CloseOrder(present);
                var delivery = new DeliveryOrder { Items = new[] { PluginRun.Item("Кофе", 100) } };
                run.Host.AddOrder(delivery);
                run.Host.CloseOrder(delivery);
                var processed = run.NewOrder(PluginRun.Item("Сок", 100));
                processed.SetWasProcessed();
                run.Host.CloseOrder(processed);
                PluginContext.Config.IsEnabled = false;
                run.CloseOrder(PluginRun.Item("Вода", 100));

                Assert.Empty(run.Receipts);
            }
        }

        [Fact]
        public void MissingConfigFileStopsTheStart()
        {
            // Without a config file, constructing the plug-in throws FileNotFoundException. The
            // message contains the run's temp folder path and ends with the file name followed by
            // "not exists".
            var error = Assert.Throws<FileNotFoundException>(() => new PluginRun(writeConfig: false));

            Assert.Contains(Path.Combine(Path.GetTempPath(), "atol-tests-"), error.Message);
            Assert.EndsWith("atol_config.json not exists", error.Message);
        }
    }
}
