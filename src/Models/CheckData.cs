/*
 * A check waiting to be resent, holding its sell data, refund flag and last send time. OrderId
 * parses ExternalId, and for refunds it uses only the part before the first underscore.
 */
using System;
using AtolRestClient.Common.Models;

namespace AtolPlugin.App.Models
{
    public class CheckData
    {
        public Guid OrderId
        {
            get
            {
                return IsRefund
                    ? Guid.Parse(SellData.ExternalId.Split('_')[0])
                    : Guid.Parse(SellData.ExternalId);
            }
        }

        public ISellData SellData { get; set; }

        public DateTime LastSendDateTime { get; set; }

        public bool IsRefund { get; set; }
    }
}
