/*
 * Translates iiko data into ATOL receipt values: unit names into measure codes, a tax percent and
 * an amount into a VAT entry, and payment kinds into ATOL payment types.
 */
using AtolRestClient.Common.Enums;
using AtolRestClient.Common.Models;
using Resto.Front.Api.Data.Payments;
using System.Collections.Generic;

namespace AtolPlugin.App.Helpers
{
    internal class IikoToAtolConverters
    {
        /// <summary>
        /// Keys are matched exactly as written, using the dictionary's default case-sensitive
        /// comparison, and all count-like units share code 0.
        /// </summary>
        private static readonly Dictionary<string, int> Measures = new Dictionary<string, int>
        {
            {"шт", 0},
            {"порц", 0},
            {"уп", 0},
            {"упак", 0},
            {"г", 10},
            {"кг", 11},
            {"мл", 40},
            {"л", 41}
        };

        /// <summary>
        /// Конвертация еиницы измерения из Айко
        /// </summary>
        internal static int IikoToAtolMeasureConverterV5(string measuringUnitName)
        {
            // Any unlisted unit name gives 255, and a null name throws from TryGetValue.
            if (!Measures.TryGetValue(measuringUnitName, out int measure))
            {
                return 255;
            }

            return measure;
        }

        /// <summary>
        /// Конвертация типа ставки НДС из Айко
        /// </summary>
        internal static Vat IikoToAtolVatConverter(decimal? taxPercent, decimal sum)
        {
            VatType vatType;

            // VAT is taken out of a tax-inclusive sum and rounded to two places with banker's
            // rounding: sum 100 at 20 gives 100 / 120 × 20 = 16.666…, which rounds to 16.67, and
            // percent 0 gives 0.
            var tax = (taxPercent is null)
                ? 0
                : decimal.Round((sum / (100 + taxPercent) * taxPercent).Value, 2);

            // Only null, 0, 10 and 20 are accepted, and any other percent throws after the amount
            // has been computed.
            switch (taxPercent)
            {
                case null:
                    vatType = VatType.None;
                    break;
                case 0:
                    vatType = VatType.VatZero;
                    break;
                case 10:
                    vatType = VatType.Vat10;
                    break;
                case 20:
                    vatType = VatType.Vat20;
                    break;
                default:
                    throw new System.Exception($"uncorrect tax percent " +
                        $"{taxPercent}, must be null, 0, 10, 20");
            }

            return new Vat
            {
                VatType = vatType,
                Sum = tax
            };
        }

        /// <summary>
        /// Конвертация типа оплаты из Айко
        /// </summary>
        internal static PaymentType IikoToAtolPaymentTypeConverter(PaymentTypeKind iikoPaymentType)
        {
            switch (iikoPaymentType)
            {
                case PaymentTypeKind.Cash:
                    return PaymentType.cash;
                case PaymentTypeKind.Prepay:
                    return PaymentType.prepaid;
                // Card, voucher, certificate and credit kinds all count as electronic payment, and
                // unlisted kinds become other.
                case PaymentTypeKind.Card:
                case PaymentTypeKind.Voucher:
                case PaymentTypeKind.Certificate:
                case PaymentTypeKind.ExternalCertificate:
                case PaymentTypeKind.Credit:
                    return PaymentType.electronically;
                default:
                    return PaymentType.other;
            }
        }
    }
}
