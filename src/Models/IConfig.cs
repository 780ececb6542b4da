/*
 * Contract for the plugin settings: seller identity and address, login credentials, tax system,
 * contact email, enable flag, active payment types, FFD version and supplier details. GetSellData
 * reads the company and supplier fields for every receipt.
 */
using System.Collections.Generic;
using AtolRestClient.Common.Enums;
using Newtonsoft.Json;

namespace AtolPlugin.App.Models
{
    public interface IConfig
    {
        string CompanyName { get; set; }

        string Inn { get; set; }

        string Address { get; set; }

        string GroupCode { get; set; }

        string Login { get; set; }

        string Pwd { get; set; }

        Sno Sno { get; set; }

        string Email { get; set; }

        bool IsEnabled { get; set; }

        List<string> ActivePaymentTypes { get; set;}

        FFDVersion FFDVersion { get; set; }

        string SupplierInfoPhone { get; set; }

        string SupplierInfoInn { get; set; }

        string SupplierInfoName { get; set; }
    }
}
