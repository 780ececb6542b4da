/*
 * Builds the fiscal receipt request for an order and keeps per-order processing state in the
 * order's external data. SetCheckUuid and SetWasProcessed write a JSON OrderExternalData under a
 * key equal to the order id. GetCheckUuid and WasProcessed read it back under that same key, so
 * the key must match on both sides. GetSellData gathers the customer email, the company details
 * from PluginContext.Config and the payments. It then turns the order items into positions in one
 * of two request shapes, chosen by the REST client's FFD version.
 */
using AtolPlugin.App.Helpers;
using AtolPlugin.App.Models;
using AtolRestClient.ClientV4.Enums;
using AtolRestClient.ClientV4.Model;
using AtolRestClient.ClientV5.Model;
using AtolRestClient.Common.Enums;
using AtolRestClient.Common.Extensions;
using AtolRestClient.Common.Models;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using System;
using System.Collections.Generic;
using System.Linq;
using AtolPaymentType = AtolRestClient.Common.Enums.PaymentType;

namespace AtolPlugin.App.Extensions
{
    public static partial class OrderExtensions
    {
        /// <summary>
        /// Re-reads the order by id, opens an edit session, stores WasProcessed = true with the
        /// uuid as JSON, and submits under the plugin credentials. Any failure is logged and
        /// swallowed, so the caller cannot tell whether the uuid was saved.
        /// </summary>
        public static void SetCheckUuid(this IOrder order, string uuid)
        {
            try
            {
                var freshOrder = PluginContext.Operations.GetOrderById(order.Id);
                var session = PluginContext.Operations.CreateEditSession();
                var orderExternalData = new OrderExternalData { WasProcessed = true, Uuid = uuid };
                session.AddOrderExternalData(freshOrder.Id.ToString(), orderExternalData.ToJson(), freshOrder);
                PluginContext.Operations.SubmitChanges(PluginContext.Credentials, session);
            }
            catch (Exception e)
            {
                PluginContext.Logger.Error(e, e.Message);
            }
        }

        /// <summary>
        /// Returns the stored uuid. It returns null when no data exists under the order-id key or
        /// the stored JSON has no Uuid, such as data written by SetWasProcessed. There is no catch
        /// here, so a deserialization error reaches the caller.
        /// </summary>
        public static string GetCheckUuid(this IOrder order)
        {
            // Получаем доп. информацию к заказу по заранее оговорённому ключу. В данном случае это ID заказа
            // По этой информации мы восстанавливаем присвоенный ранее uuid чека
            var data = PluginContext.Operations.TryGetOrderExternalDataByKey(order.Id, order.Id.ToString());
            var orderExternalData = data?.GetObjectFromJson<OrderExternalData>();
            if (orderExternalData is { Uuid: not null })
                return orderExternalData.Uuid;

            return null;
        }

        /// <summary>
        /// Uses the same write path as SetCheckUuid, but the stored object carries only
        /// WasProcessed = true and leaves Uuid unset. Errors are logged and swallowed.
        /// </summary>
        public static void SetWasProcessed(this IOrder order)
        {
            try
            {
                var freshOrder = PluginContext.Operations.GetOrderById(order.Id);
                var session = PluginContext.Operations.CreateEditSession();
                var orderExternalData = new OrderExternalData { WasProcessed = true };
                session.AddOrderExternalData(freshOrder.Id.ToString(), orderExternalData.ToJson(), freshOrder);
                PluginContext.Operations.SubmitChanges(PluginContext.Credentials, session);
            }
            catch (Exception e)
            {
                PluginContext.Logger.Error(e, e.Message);
            }
        }

        /// <summary>
        /// True only when data exists under the order-id key and deserializes with WasProcessed
        /// set. Missing data, a null deserialization result or any exception give false, so a read
        /// failure looks the same as an unprocessed order.
        /// </summary>
        public static bool WasProcessed(this IOrder order)
        {
            try
            {
                var data = PluginContext.Operations.TryGetOrderExternalDataByKey(order.Id, order.Id.ToString());
                var orderExternalData = data?.GetObjectFromJson<OrderExternalData>();
                return orderExternalData is { WasProcessed: true };
            }
            catch (Exception e)
            {
                PluginContext.Logger.Error(e, e.Message);
                return false;
            }
        }

        /// <summary>
        /// Only the first of the order's customer ids is used. An order without customers yields
        /// null, which GetSellData covers with its fallback email.
        /// </summary>
        public static Resto.Front.Api.Data.Brd.IClient GetCustomer(this IOrder order)
        {
            if (order.CustomerIds.Any())
            {
                var customerId = order.CustomerIds.First();
                return PluginContext.Operations.GetClientById(customerId);
            }

            return default;
        }

        /// <summary>
        /// Agent type sent in the AgentInfo of every Ffd105 receipt; the V5 request carries no
        /// agent info.
        /// </summary>
        private static readonly AgentType agentType = AgentType.Agent;

        /// <summary>
        /// Returns a SellDataV4 or SellDataV5 built from the order, or null if anything throws,
        /// including the deliberate throw for an unrecognised item in the Ffd105 branch. isRefund
        /// changes only ExternalId; sums and payments are built as for a sale.
        /// </summary>
        public static ISellData GetSellData(this IOrder order, bool isRefund = false)
        {
            try
            {
                var customer = order.GetCustomer();
                // Takes the first email of the first customer. With no customer, no emails or a
                // null value, a fixed fallback address is used, so the receipt always has a client
                // email.
                var customerEmail = customer?.Emails.FirstOrDefault()?.Value ??
                                    "receipt@shop.example";

                var client = new Client
                {
                    Email = customerEmail
                };

                // Company details are read from the plugin config on every call, so config changes
                // apply from the next receipt onward.
                var company = new Company
                {
                    Email = PluginContext.Config.Email,
                    Sno = PluginContext.Config.Sno,
                    Inn = PluginContext.Config.Inn,
                    PaymentAddress = PluginContext.Config.Address
                };

                // Each payment is mapped with its type and its amount.
                var payments = order.Payments.Select(p => new Payment
                {
                    PaymentType = IikoToAtolConverters.IikoToAtolPaymentTypeConverter(p.Type.Kind),
                    Sum = p.Sum
                }).ToList();

                // Any FFD version other than Ffd105 goes to the V5 branch below. The version is
                // read from the REST client, not from the config.
                if (PluginContext.AtolClient.FFDVersion == FFDVersion.Ffd105)
                {
                    var positions = new List<AtolRestClient.ClientV4.Model.Position>();

                    // A single supplier record built from config is attached after the loop to
                    // every position, including modifier and component positions.
                    var supplierInfo = new SupplierInfo
                    {
                        Phones = new List<string>
                        {
                            PluginContext.Config.SupplierInfoPhone
                        },
                        Inn = PluginContext.Config.SupplierInfoInn,
                        Name = PluginContext.Config.SupplierInfoName
                    };

                    // Positions are added in item order, and each product item is followed by its
                    // assigned modifiers, which take the product's Amount as Quantity. For
                    // example, a product with Amount 2 and one modifier adds two positions, and
                    // the modifier position has Quantity 2.
                    foreach (var orderItem in order.Items)
                    {
                        switch (orderItem)
                        {
                            case IOrderProductItem orderProductItem:
                                positions.Add(orderProductItem.GetPosition());
                                if (orderProductItem.AssignedModifiers != null)
                                    orderProductItem.AssignedModifiers.ToList()
                                        .ForEach(modifier =>
                                        positions.Add(modifier.GetPosition(orderProductItem.Amount)));
                                break;
                            case IOrderServiceItem orderServiceItem:
                                positions.Add(orderServiceItem.GetPosition());
                                break;
                            // A compound item is split into separate positions: the primary
                            // component, then the secondary component if present, then the common
                            // modifiers. Each of them uses the compound item's Amount as Quantity.
                            case IOrderCompoundItem orderCompoundItem:

                                if (orderCompoundItem.PrimaryComponent != null)
                                {
                                    positions.Add(orderCompoundItem.PrimaryComponent.GetPosition(orderCompoundItem.Amount));
                                }

                                if (orderCompoundItem.SecondaryComponent != null)
                                {
                                    positions.Add(orderCompoundItem.SecondaryComponent.GetPosition(orderCompoundItem.Amount));
                                }

                                if (orderCompoundItem.CommonModifiers != null)
                                {
                                    orderCompoundItem.CommonModifiers.ToList()
                                       .ForEach(modifier =>
                                       positions.Add(modifier.GetPosition(orderCompoundItem.Amount)));
                                }


                                break;
                            // An unknown item type aborts the receipt. The cashier sees an error
                            // message and the item JSON is logged. The exception is then caught by
                            // this method's own catch, so GetSellData returns null.
                            default:
                                var message =
                                    "Не удалось обработать позицию в заказе, чек не будет фискализирован";
                                PluginContext.Operations.AddErrorMessage(message, "Плагин Атол");
                                PluginContext.Logger.Error(message, orderItem.ToJson());
                                throw new Exception(message);
                        }
                    }

                    // Runs only after every position exists, so component and modifier positions
                    // get supplier info too.
                    positions.ForEach(position => position.SupplierInfo = supplierInfo);

                    // Vats are derived from the finished positions, and Total is the sum of their
                    // Sum values; for example, positions of 200 and 40 give a Total of 240.
                    // ExternalId is the order id, or the id with a _refund suffix, so a refund
                    // does not reuse the sale's id. CallbackUrl is empty and Timestamp uses local
                    // time.
                    return new SellDataV4
                    {
                        Receipt = new AtolRestClient.ClientV4.Model.Receipt
                        {
                            Client = client,
                            Company = company,
                            Items = positions,
                            Payments = payments,
                            Vats = VatsHelper.GetVats(positions),
                            Total = positions.Sum(p => p.Sum)
                        },
                        Service = new Service
                        {
                            CallbackUrl = ""
                        },
                        ExternalId = isRefund ? $"{order.Id}_refund" : order.Id.ToString(),
                        AgentInfo = new AgentInfo
                        {
                            Type = agentType
                        },
                        Timestamp = DateTime.Now
                    };
                }
                else
                {
                    // The V5 branch builds its positions inline and sets no supplier or agent
                    // info.
                    var positions = new List<AtolRestClient.ClientV5.Model.Position>();

                    foreach (var orderItem in order.Items)
                    {
                        switch (orderItem)
                        {
                            case IOrderProductItem orderProductItem:
                                // Price is the product's list price, while Sum is the item's
                                // ResultSum. VAT is calculated on ResultSum using the product's
                                // tax percent.
                                positions.Add(new AtolRestClient.ClientV5.Model.Position
                                {
                                    Name = orderProductItem.Product.Name,
                                    Price = orderProductItem.Product.Price,
                                    Quantity = orderProductItem.Amount,
                                    Measure = IikoToAtolConverters.IikoToAtolMeasureConverterV5(orderProductItem.Product.MeasuringUnitName),
                                    PaymentMethod = AtolRestClient.Common.Enums.PaymentMethod.FullPayment,
                                    PaymentObject = 1,
                                    Sum = orderProductItem.ResultSum,
                                    Vat = IikoToAtolConverters.IikoToAtolVatConverter(orderProductItem.Product.TaxPercent, orderProductItem.ResultSum)
                                }); 
                                break;
                            case IOrderServiceItem orderServiceItem:
                                // A service item always counts as one unit, and both Price and Sum
                                // take the item's Price rather than a result sum.
                                positions.Add(new AtolRestClient.ClientV5.Model.Position
                                {
                                    Name = orderServiceItem.Service?.Name ?? string.Empty,
                                    Price = orderServiceItem.Price,
                                    PaymentMethod = AtolRestClient.Common.Enums.PaymentMethod.FullPayment,
                                    PaymentObject = 4,
                                    Quantity = decimal.One,
                                    Measure = 0,
                                    Sum = orderServiceItem.Price,
                                    Vat = IikoToAtolConverters.IikoToAtolVatConverter(orderServiceItem.TaxPercent, orderServiceItem.Price)
                                });
                                break;
                            // A compound item becomes a single position whose price adds the
                            // component prices and the result sums of the chosen common modifiers;
                            // modifiers only on offer are not added. E.g. components 100 + 50 and a
                            // 20 modifier give a price of 170, times Amount 2 gives a Sum of 340.
                            case IOrderCompoundItem orderCompoundItem:
                                decimal price = 0;
                                // A missing component or an absent modifier list adds 0. The name
                                // comes from the primary component's product, or is empty when it
                                // is missing, and this position sets no Vat.
                                price += orderCompoundItem.PrimaryComponent?.Price ?? 0m;
                                price += orderCompoundItem.SecondaryComponent?.Price ?? 0m;
                                price += orderCompoundItem.CommonModifiers?.Sum(modifier => modifier.ResultSum) ?? 0m;

                                positions.Add(new AtolRestClient.ClientV5.Model.Position
                                {
                                    Name = orderCompoundItem.PrimaryComponent?.Product?.Name ?? string.Empty,
                                    Price = price,
                                    Quantity = orderCompoundItem.Amount,
                                    Measure = 0,
                                    PaymentMethod = AtolRestClient.Common.Enums.PaymentMethod.FullPayment,
                                    PaymentObject = 1,
                                    Sum = price * orderCompoundItem.Amount
                                });
                                break;
                            // Unlike the Ffd105 branch, an unknown item is only logged and left
                            // out. The receipt is still built, and its Total excludes that item.
                            default:
                                PluginContext.Logger.Error("Не удалось обработать позицию в заказе", orderItem.ToJson());
                                break;
                        }
                    }

                    // Total is the sum of the position Sums. ExternalId follows the same
                    // sale/refund rule as the V4 request.
                    return new SellDataV5
                    {
                        Receipt = new AtolRestClient.ClientV5.Model.Receipt
                        {
                            Client = client,
                            Company = company,
                            Items = positions,
                            Payments = payments,
                            Total = positions.Sum(p => p.Sum)
                        },
                        ExternalId = isRefund ? $"{order.Id}_refund" : order.Id.ToString(),
                        Timestamp = DateTime.Now
                    };
                }
            }
            catch (Exception e)
            {
                // Any failure is logged and turned into a null result, so callers get no exception
                // and must check for null.
                PluginContext.Logger.Error(e, e.Message);
                return default;
            }
        }
    }
}
