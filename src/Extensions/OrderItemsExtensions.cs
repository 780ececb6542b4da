/*
 * Maps order items from the front API into Ffd105 receipt positions, with one overload per item
 * kind. Each position uses the full-payment method, and its VAT comes from IikoToAtolConverters
 * applied to the position's sum. GetSellData calls the product, service, compound-component and
 * modifier overloads. Child items receive their parent's amount as Quantity, while their Sum stays
 * their own result sum. The fixed-modifier overloads instead derive Sum as product price times
 * amount.
 */
using AtolPlugin.App.Helpers;
using AtolPlugin.App.Models;
using AtolRestClient.Common.Models;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using AtolPaymentType = AtolRestClient.Common.Enums.PaymentType;
using AtolPaymentMethod = AtolRestClient.Common.Enums.PaymentMethod;
using PluginPosition = AtolRestClient.ClientV4.Model.Position;

namespace AtolPlugin.App.Extensions
{
    public static class OrderItemsExtensions
    {
        /// <summary>
        /// Price is the product's list price, while Sum and the VAT base are the item's ResultSum.
        /// The tax percent is taken from the item rather than from the product.
        /// </summary>
        public static PluginPosition GetPosition(this IOrderProductItem orderProductItem)
        {
            return new PluginPosition
            {
                Name = orderProductItem.Product.Name,
                Price = orderProductItem.Product.Price,
                Quantity = orderProductItem.Amount,
                MeasurementUnit = orderProductItem.Product.MeasuringUnitName,
                PaymentMethod = AtolPaymentMethod.FullPayment,
                PaymentObject = AtolRestClient.ClientV4.Enums.PaymentObject.Good,
                Sum = orderProductItem.ResultSum,
                Vat = IikoToAtolConverters.IikoToAtolVatConverter(orderProductItem.TaxPercent, orderProductItem.ResultSum)
            };
        }

        /// <summary>
        /// Quantity is fixed at 1 with the unit "шт". Price uses the item's Price, while Sum and
        /// VAT use ResultSum. A null Service yields an empty name.
        /// </summary>
        public static PluginPosition GetPosition(this IOrderServiceItem orderServiceItem)
        {
            return new PluginPosition
            {
                Name = orderServiceItem.Service?.Name ?? string.Empty,
                Price = orderServiceItem.Price,
                PaymentMethod = AtolPaymentMethod.FullPayment,
                PaymentObject = AtolRestClient.ClientV4.Enums.PaymentObject.Service,
                Quantity = 1m,
                MeasurementUnit = "шт",
                Sum = orderServiceItem.ResultSum,
                Vat = IikoToAtolConverters.IikoToAtolVatConverter(orderServiceItem.TaxPercent, orderServiceItem.ResultSum)
            };
        }

        /// <summary>
        /// Quantity is the parent compound item's amount passed in by the caller, but Sum is the
        /// component's own ResultSum and is not multiplied by it. Product must be non-null; only
        /// its Name falls back to empty.
        /// </summary>
        public static PluginPosition GetPosition(this IOrderCompoundItemComponent orderCompoundItemComponent, decimal amount)
        {
            return new PluginPosition
            {
                Name = orderCompoundItemComponent.Product.Name ?? string.Empty,
                Price = orderCompoundItemComponent.Price,
                PaymentMethod = AtolPaymentMethod.FullPayment,
                PaymentObject = AtolRestClient.ClientV4.Enums.PaymentObject.Good,
                Quantity = amount,
                MeasurementUnit = orderCompoundItemComponent.Product.MeasuringUnitName,
                Sum = orderCompoundItemComponent.ResultSum,
                Vat = IikoToAtolConverters.IikoToAtolVatConverter(orderCompoundItemComponent.TaxPercent, orderCompoundItemComponent.ResultSum)
            };
        }

        /// <summary>
        /// Has the same shape as the component overload: the amount comes from the parent item and
        /// Sum from the modifier's own ResultSum. Product must be non-null here as well.
        /// </summary>
        public static PluginPosition GetPosition(this IOrderModifierItem orderModifierItem, decimal amount)
        {
            return new PluginPosition
            {
                Name = orderModifierItem.Product.Name ?? string.Empty,
                Price = orderModifierItem.Price,
                PaymentMethod = AtolPaymentMethod.FullPayment,
                PaymentObject = AtolRestClient.ClientV4.Enums.PaymentObject.Good,
                Quantity = amount,
                MeasurementUnit = orderModifierItem.Product.MeasuringUnitName,
                Sum = orderModifierItem.ResultSum,
                Vat = IikoToAtolConverters.IikoToAtolVatConverter(orderModifierItem.TaxPercent, orderModifierItem.ResultSum)
            };
        }

        /// <summary>
        /// Sum is derived rather than read: a product price of 30 with amount 2 gives 60, which is
        /// both the position Sum and the VAT base. Price, unit and tax percent all come from the
        /// product.
        /// </summary>
        public static PluginPosition GetPosition(this IFixedChildModifier fixedChildModifier, decimal amount)
        {
            var sum = fixedChildModifier.Product.Price * amount;

            return new PluginPosition
            {
                Name = fixedChildModifier.Product.Name ?? string.Empty,
                Price = fixedChildModifier.Product.Price,
                PaymentMethod = AtolPaymentMethod.FullPayment,
                PaymentObject = AtolRestClient.ClientV4.Enums.PaymentObject.Good,
                Quantity = amount,
                MeasurementUnit = fixedChildModifier.Product.MeasuringUnitName,
                Sum = fixedChildModifier.Product.Price * amount,
                Vat = IikoToAtolConverters.IikoToAtolVatConverter(fixedChildModifier.Product.TaxPercent, sum)
            };
        }

        /// <summary>
        /// Computed the same way as the fixed child modifier: price times amount gives Sum and the
        /// VAT base, and the product supplies price, unit and tax percent.
        /// </summary>
        public static PluginPosition GetPosition(this IFixedSimpleModifier fixedSimpleModifier, decimal amount)
        {
            var sum = fixedSimpleModifier.Product.Price * amount;

            return new PluginPosition
            {
                Name = fixedSimpleModifier.Product.Name ?? string.Empty,
                Price = fixedSimpleModifier.Product.Price,
                PaymentMethod = AtolPaymentMethod.FullPayment,
                PaymentObject = AtolRestClient.ClientV4.Enums.PaymentObject.Good,
                Quantity = amount,
                MeasurementUnit = fixedSimpleModifier.Product.MeasuringUnitName,
                Sum = fixedSimpleModifier.Product.Price * amount,
                Vat = IikoToAtolConverters.IikoToAtolVatConverter(fixedSimpleModifier.Product.TaxPercent, sum)
            };
        }
    }
}
