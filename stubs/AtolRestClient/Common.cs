// Replacement for the AtolRestClient library (not served by NuGet): the shared models, enums and
// extensions, serialized as ATOL Online's JSON.
using System;
using System.Globalization;
using System.Runtime.Serialization;
using AtolRestClient.Common.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace AtolRestClient.Common.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum Sno
    {
        [EnumMember(Value = "osn")] Osn,
        [EnumMember(Value = "usn_income")] UsnIncome,
        [EnumMember(Value = "usn_income_outcome")] UsnIncomeOutcome,
        [EnumMember(Value = "envd")] Envd,
        [EnumMember(Value = "esn")] Esn,
        [EnumMember(Value = "patent")] Patent
    }

    /// <summary>
    /// Ffd105 is served by protocol v4, Ffd12 by v5.
    /// </summary>
    public enum FFDVersion
    {
        Ffd105,
        Ffd12
    }

    /// <summary>
    /// The protocol's payment type numbers.
    /// </summary>
    public enum PaymentType
    {
        cash = 0,
        electronically = 1,
        prepaid = 2,
        other = 4
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum VatType
    {
        [EnumMember(Value = "none")] None,
        [EnumMember(Value = "vat0")] VatZero,
        [EnumMember(Value = "vat10")] Vat10,
        [EnumMember(Value = "vat20")] Vat20
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum PaymentMethod
    {
        [EnumMember(Value = "full_payment")] FullPayment
    }
}

namespace AtolRestClient.Common.Models
{
    public class ClientConfig
    {
        public string GroupCode { get; set; }

        public string Login { get; set; }

        public string Pwd { get; set; }

        public string AtolBaseUrl { get; set; }

        public FFDVersion FFDVersion { get; set; }
    }

    public interface ISellData
    {
        string ExternalId { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class Client
    {
        public string Email { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class Company
    {
        public string Email { get; set; }

        public Sno Sno { get; set; }

        public string Inn { get; set; }

        public string PaymentAddress { get; set; }
    }

    public class Payment
    {
        [JsonProperty("type")]
        public PaymentType PaymentType { get; set; }

        [JsonProperty("sum")]
        public decimal Sum { get; set; }
    }

    public class Vat
    {
        [JsonProperty("type")]
        public VatType VatType { get; set; }

        [JsonProperty("sum")]
        public decimal Sum { get; set; }
    }

    public class AtolError
    {
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }
    }

    public class ErrorResponse
    {
        [JsonProperty("error")]
        public AtolError Error { get; set; }
    }

    /// <summary>
    /// The answer to a registration: the receipt's uuid, or the error.
    /// </summary>
    public class SellResponse
    {
        [JsonProperty("uuid")]
        public string Uuid { get; set; }

        [JsonProperty("error")]
        public AtolError AtolError { get; set; }
    }

    /// <summary>
    /// The report of a registered receipt.
    /// </summary>
    public class Check
    {
        [JsonProperty("payload")]
        public CheckPayload Payload { get; set; }

        [JsonProperty("error")]
        public AtolError AtolError { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class CheckPayload
    {
        public decimal Total { get; set; }

        public string FnsSite { get; set; }

        public string ReceiptDatetime { get; set; }

        public string FnNumber { get; set; }

        public long FiscalDocumentAttribute { get; set; }

        public long FiscalDocumentNumber { get; set; }

        public string OfdReceiptUrl { get; set; }
    }

    /// <summary>
    /// The protocol's timestamp, dd.MM.yyyy HH:mm:ss.
    /// </summary>
    internal class AtolDateTimeConverter : IsoDateTimeConverter
    {
        public AtolDateTimeConverter()
        {
            DateTimeFormat = "dd.MM.yyyy HH:mm:ss";
            Culture = CultureInfo.InvariantCulture;
        }
    }
}

namespace AtolRestClient.Common.Extensions
{
    public static class ObjectExtensions
    {
        public static string ToJson(this object source, Formatting formatting = Formatting.None) =>
            JsonConvert.SerializeObject(source, formatting);

        /// <summary>
        /// A deep copy made through JSON.
        /// </summary>
        public static T CloneObject<T>(this object source) => JsonConvert.DeserializeObject<T>(source.ToJson());
    }
}
