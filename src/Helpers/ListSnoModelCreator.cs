/*
 * Builds the tax system choices for the UI: one SnoModel per Sno enum value, in enum order, with a
 * Russian label taken from the table.
 */
using AtolRestClient.Common.Enums;
using System;
using AtolPlugin.App.UI.Models;
using System.Collections.Generic;

namespace AtolPlugin.App.Helpers
{
    internal class ListSnoModelCreator
    {
        private static readonly Dictionary<Sno, string> _snoDictionary = new Dictionary<Sno, string>
        {
            { Sno.Envd, "ЕНВД" },
            { Sno.Esn, "Единый с/х налог" },
            { Sno.Osn, "Общая СН" },
            { Sno.Patent, "Патент" },
            { Sno.UsnIncome, "УСН (доходы)" },
            { Sno.UsnIncomeOutcome, "УСН (доходы минус расходы)" },
        };

        internal static List<SnoModel> GetList()
        {
            var result = new List<SnoModel>();

            foreach (Sno item in Enum.GetValues(typeof(Sno)))
            {
                // On a miss TryGetValue leaves visibleName null, so values missing from the table
                // fall back to their enum name.
                _snoDictionary.TryGetValue(item, out string visibleName);

                result.Add(new SnoModel
                {
                    Sno = item,
                    SnoVisibleName = visibleName ?? item.ToString()
                });
            }

            return result;
        }
    }
}
