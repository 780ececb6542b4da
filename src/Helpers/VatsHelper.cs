/*
 * Sums the positions per VAT rate and extracts the VAT included in each total, producing the
 * receipt-level VAT list.
 */
using AtolRestClient.ClientV4.Model;
using AtolRestClient.Common.Enums;
using System.Collections.Generic;
using System.Linq;
using Vat = AtolRestClient.Common.Models.Vat;

namespace AtolPlugin.App.Helpers
{
    public class VatsHelper
    {
        internal static ICollection<Vat> GetVats(List<Position> positions)
        {
            var vats = new List<Vat>();

            var sum10 = positions.Where(position => position.Vat.VatType == VatType.Vat10).Sum(position => position.Sum);
            if (sum10 > 0)
            {
                // VAT included in a 10% total, rounded to cents: 550 gives 550 / 110 × 10 = 50.00.
                var vat10 = decimal.Round((sum10 / 110) * 10, 2);

                vats.Add(new Vat
                {
                    VatType = VatType.Vat10,
                    Sum = vat10
                });
            }

            var sum20 = positions.Where(position => position.Vat.VatType == VatType.Vat20).Sum(position => position.Sum);
            if (sum20 > 0)
            {
                // The same for 20%: 100 gives 100 / 120 × 20 = 16.666…, which rounds to 16.67.
                var vat20 = decimal.Round((sum20 / 120) * 20, 2);

                vats.Add(new Vat
                {
                    VatType = VatType.Vat20,
                    Sum = vat20
                });
            }

            // With no positive 10% or 20% total, such as when there are only zero-rate or untaxed
            // positions, one zero-rate entry with sum 0 is returned.
            if (vats.Count == 0)
            {
                vats.Add(new Vat
                {
                    VatType = VatType.VatZero,
                    Sum = 0
                });
            }

            return vats;
        }
    }
}
