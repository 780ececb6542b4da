// Replacement for the AtolRestClient library (not served by NuGet): the receipt models of protocol
// v4 (FFD 1.05) and v5 (FFD 1.2), serialized as ATOL Online's JSON.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using AtolRestClient.ClientV4.Enums;
using AtolRestClient.Common.Enums;
using AtolRestClient.Common.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace AtolRestClient.ClientV4.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PaymentObject
    {
        [EnumMember(Value = "commodity")] Good,
        [EnumMember(Value = "service")] Service
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum AgentType
    {
        [EnumMember(Value = "another")] Agent
    }
}

namespace AtolRestClient.ClientV4.Model
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class SellDataV4 : ISellData
    {
        public string ExternalId { get; set; }

        public Receipt Receipt { get; set; }

        public Service Service { get; set; }

        public AgentInfo AgentInfo { get; set; }

        [JsonConverter(typeof(AtolDateTimeConverter))]
        public DateTime Timestamp { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class Receipt
    {
        public Client Client { get; set; }

        public Company Company { get; set; }

        public List<Position> Items { get; set; }

        public List<Payment> Payments { get; set; }

        public ICollection<Vat> Vats { get; set; }

        public decimal Total { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class Position
    {
        public string Name { get; set; }

        public decimal Price { get; set; }

        public decimal Quantity { get; set; }

        public decimal Sum { get; set; }

        public string MeasurementUnit { get; set; }

        public PaymentMethod PaymentMethod { get; set; }

        public PaymentObject PaymentObject { get; set; }

        public Vat Vat { get; set; }

        public SupplierInfo SupplierInfo { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class SupplierInfo
    {
        public List<string> Phones { get; set; }

        public string Inn { get; set; }

        public string Name { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class Service
    {
        public string CallbackUrl { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class AgentInfo
    {
        public AgentType Type { get; set; }
    }
}

namespace AtolRestClient.ClientV5.Model
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class SellDataV5 : ISellData
    {
        public string ExternalId { get; set; }

        public Receipt Receipt { get; set; }

        [JsonConverter(typeof(AtolDateTimeConverter))]
        public DateTime Timestamp { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class Receipt
    {
        public Client Client { get; set; }

        public Company Company { get; set; }

        public List<Position> Items { get; set; }

        public List<Payment> Payments { get; set; }

        public decimal Total { get; set; }
    }

    /// <summary>
    /// FFD 1.2 gives the measure and the payment object as the protocol's numbers.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class Position
    {
        public string Name { get; set; }

        public decimal Price { get; set; }

        public decimal Quantity { get; set; }

        public decimal Sum { get; set; }

        public int Measure { get; set; }

        public PaymentMethod PaymentMethod { get; set; }

        public int PaymentObject { get; set; }

        public Vat Vat { get; set; }
    }
}
