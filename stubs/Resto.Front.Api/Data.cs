// Stand-in for the data types of the front end's plug-in API: only the members the plug-in reads.
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Payments;

namespace Resto.Front.Api.Data.Orders
{
    /// <summary>
    /// Only New and Closed exist in this stub; the front end's API also has statuses such as Bill
    /// and Deleted.
    /// </summary>
    public enum OrderStatus
    {
        New,
        Closed
    }

    public interface IOrder
    {
        Guid Id { get; }

        OrderStatus Status { get; }

        IReadOnlyList<Guid> CustomerIds { get; }

        IReadOnlyList<IPaymentItem> Payments { get; }

        IReadOnlyList<IOrderItem> Items { get; }

        string GetExternalData(string key);

        IOrder SetExternalData(string key, string value);
    }

    public interface IDeliveryOrder : IOrder
    {
    }

    public interface IOrderItem
    {
    }

    public interface IOrderProductItem : IOrderItem
    {
        IProduct Product { get; }

        decimal Amount { get; }

        decimal ResultSum { get; }

        decimal? TaxPercent { get; }

        IReadOnlyList<IOrderModifierItem> AssignedModifiers { get; }
    }

    public interface IOrderServiceItem : IOrderItem
    {
        IProduct Service { get; }

        decimal Price { get; }

        decimal ResultSum { get; }

        decimal? TaxPercent { get; }
    }

    public interface IOrderCompoundItem : IOrderItem
    {
        decimal Amount { get; }

        IOrderCompoundItemComponent PrimaryComponent { get; }

        IOrderCompoundItemComponent SecondaryComponent { get; }

        IReadOnlyList<IOrderModifierItem> CommonModifiers { get; }

        IReadOnlyList<IFixedSimpleModifier> AvailableCommonSimpleModifiers { get; }
    }

    public interface IOrderCompoundItemComponent
    {
        IProduct Product { get; }

        decimal Price { get; }

        decimal ResultSum { get; }

        decimal? TaxPercent { get; }
    }

    public interface IOrderModifierItem
    {
        IProduct Product { get; }

        decimal Price { get; }

        decimal ResultSum { get; }

        decimal? TaxPercent { get; }
    }

    public interface IFixedChildModifier
    {
        IProduct Product { get; }
    }

    public interface IFixedSimpleModifier
    {
        IProduct Product { get; }
    }
}

namespace Resto.Front.Api.Data.Assortment
{
    public interface IProduct
    {
        string Name { get; }

        decimal Price { get; }

        string MeasuringUnitName { get; }

        decimal? TaxPercent { get; }
    }
}

namespace Resto.Front.Api.Data.Common
{
    public class EntityChangedEventArgs<T>
    {
        public EntityChangedEventArgs(T entity)
        {
            Entity = entity;
        }

        public T Entity { get; }
    }
}

namespace Resto.Front.Api.Data.Brd
{
    public interface IClient
    {
        IReadOnlyList<IClientEmail> Emails { get; }
    }

    public interface IClientEmail
    {
        string Value { get; }
    }
}

namespace Resto.Front.Api.Data.Payments
{
    public enum PaymentTypeKind
    {
        Cash,
        Prepay,
        Card,
        Voucher,
        Certificate,
        ExternalCertificate,
        Credit,
        Writeoff
    }

    public interface IPaymentType
    {
        string Name { get; }

        PaymentTypeKind Kind { get; }
    }

    public interface IPaymentItem
    {
        IPaymentType Type { get; }

        decimal Sum { get; }
    }
}

namespace Resto.Front.Api.Data.Print
{
    public interface IPrinterRef
    {
    }

    public class Document
    {
        public XElement Markup { get; set; }
    }
}

namespace Resto.Front.Api.Data.Device
{
    public interface ICashRegisterInfo
    {
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface ICredentials
    {
    }
}
