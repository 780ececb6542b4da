/*
 * Pairs an Sno value with the name shown for it.
 */
using AtolRestClient.Common.Enums;

namespace AtolPlugin.App.UI.Models
{
    public class SnoModel
    {
        public Sno Sno { get; set; }

        public string SnoVisibleName { get; set; }
    }
}
