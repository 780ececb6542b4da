/*
 * Plugin settings deserialized from the JSON config file; attributed properties use the snake_case
 * keys shown, and the rest are matched by property name.
 */
using AtolRestClient.Common.Enums;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace AtolPlugin.App.Models
{
    public class Config : IConfig
    {
        [JsonProperty("company_name")]
        public string CompanyName { get; set; }

        [JsonProperty("inn")]
        public string Inn { get; set; }

        [JsonProperty("address")]
        public string Address { get; set; }

        [JsonProperty("group_code")]
        public string GroupCode { get; set; }

        [JsonProperty("login")]
        public string Login { get; set; }

        [JsonProperty("pwd")]
        public string Pwd { get; set; }

        [JsonProperty("sno")]
        public Sno Sno { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// Not only loaded: RegisterCheckHelper turns it off on some ATOL errors, and the
        /// notification handlers skip sending while it is false.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Payment type names, compared with the terminal's names in PaymentListCreator.
        /// </summary>
        public List<string> ActivePaymentTypes { get; set; }

        public FFDVersion FFDVersion { get; set; }

        public string SupplierInfoPhone { get; set; }
        public string SupplierInfoInn { get; set; }
        public string SupplierInfoName { get; set; }
    }
}
