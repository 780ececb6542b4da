// Stand-in data of the in-memory host: plain orders, items, customers and payment types that the
// host holds and hands to the plug-in through the API's interfaces.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;

namespace Resto.Front.Api.Host
{
    public class Order : IOrder
    {
        internal FrontHost Host;

        internal readonly Dictionary<string, string> ExternalData = new Dictionary<string, string>();

        public Guid Id { get; set; } = Guid.NewGuid();

        public OrderStatus Status { get; set; }

        public IReadOnlyList<Guid> CustomerIds { get; set; } = new List<Guid>();

        public IReadOnlyList<IPaymentItem> Payments { get; set; } = new List<IPaymentItem>();

        public IReadOnlyList<IOrderItem> Items { get; set; } = new List<IOrderItem>();

        public string GetExternalData(string key)
        {
            lock (ExternalData)
                return ExternalData.TryGetValue(key, out var value) ? value : null;
        }

        public IOrder SetExternalData(string key, string value)
        {
            // Needs Host, which FrontHost.AddOrder sets; the value is stored and written to the
            // host output at once, with no edit session or SubmitChanges.
            Host.ApplyExternalData(this, key, value);
            return this;
        }
    }

    public class DeliveryOrder : Order, IDeliveryOrder
    {
    }

    public class Product : IProduct
    {
        public string Name { get; set; }

        public decimal Price { get; set; }

        public string MeasuringUnitName { get; set; } = "шт";

        public decimal? TaxPercent { get; set; }
    }

    public class ProductItem : IOrderProductItem
    {
        public IProduct Product { get; set; }

        public decimal Amount { get; set; } = 1;

        public decimal ResultSum { get; set; }

        public decimal? TaxPercent { get; set; }

        public IReadOnlyList<IOrderModifierItem> AssignedModifiers { get; set; } = new List<IOrderModifierItem>();
    }

    public class ServiceItem : IOrderServiceItem
    {
        public IProduct Service { get; set; }

        public decimal Price { get; set; }

        public decimal ResultSum { get; set; }

        public decimal? TaxPercent { get; set; }
    }

    /// <summary>
    /// A priced part of an order item: a modifier or a compound item's component.
    /// </summary>
    public class ItemPart : IOrderModifierItem, IOrderCompoundItemComponent
    {
        public IProduct Product { get; set; }

        public decimal Price { get; set; }

        public decimal ResultSum { get; set; }

        public decimal? TaxPercent { get; set; }
    }

    /// <summary>
    /// A modifier the menu offers for an item, chosen or not.
    /// </summary>
    public class FixedModifier : IFixedSimpleModifier
    {
        public IProduct Product { get; set; }
    }

    public class CompoundItem : IOrderCompoundItem
    {
        public decimal Amount { get; set; } = 1;

        public IOrderCompoundItemComponent PrimaryComponent { get; set; }

        public IOrderCompoundItemComponent SecondaryComponent { get; set; }

        public IReadOnlyList<IOrderModifierItem> CommonModifiers { get; set; } = new List<IOrderModifierItem>();

        public IReadOnlyList<IFixedSimpleModifier> AvailableCommonSimpleModifiers { get; set; } = new List<IFixedSimpleModifier>();
    }

    public class PaymentTypeInfo : IPaymentType
    {
        public string Name { get; set; }

        public PaymentTypeKind Kind { get; set; }
    }

    public class PaymentItem : IPaymentItem
    {
        public IPaymentType Type { get; set; }

        public decimal Sum { get; set; }
    }

    public class Customer : IClient, IClientEmail
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        /// <summary>
        /// The customer's one email; null for none.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// This stub gives each customer at most one email, the customer object itself.
        /// </summary>
        public IReadOnlyList<IClientEmail> Emails => Value == null ? new IClientEmail[0] : new IClientEmail[] { this };
    }
}
