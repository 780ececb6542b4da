// Replacement for the AtolRestClient library (not served by NuGet): a small working ATOL Online
// client with only the calls the plug-in makes.
using System;
using AtolRestClient.Common.Enums;
using AtolRestClient.Common.Extensions;
using AtolRestClient.Common.Models;
using Newtonsoft.Json;
using RestSharp;
using Serilog;

namespace AtolRestClient.Common
{
    public interface IAtolClient
    {
        FFDVersion FFDVersion { get; }

        IRestResponse<SellResponse> RegisterSell(ISellData sellData);

        IRestResponse<SellResponse> RegisterSellRefund(ISellData sellData);

        IRestResponse<Check> GetCheck(string uuid);
    }

    /// <summary>
    /// Gets a token with the login and password, then posts the receipt or reads its report with it:
    /// protocol v4 for FFD 1.05, else v5. An error answer, a refused token or no answer at all comes
    /// back as that answer, never as a throw. The environment variable ATOL_BASE_URL, when set, takes
    /// the place of the configured base address.
    /// </summary>
    public class AtolClient : IAtolClient
    {
        private readonly ClientConfig config;
        private readonly ILogger logger;
        private readonly RestClient client;

        public AtolClient(ClientConfig config, ILogger logger)
        {
            this.config = config;
            this.logger = logger;
            var baseUrl = Environment.GetEnvironmentVariable("ATOL_BASE_URL");
            client = new RestClient(string.IsNullOrEmpty(baseUrl) ? config.AtolBaseUrl : baseUrl);
        }

        public FFDVersion FFDVersion => config.FFDVersion;

        public IRestResponse<SellResponse> RegisterSell(ISellData sellData) => Send<SellResponse>(Method.POST, "sell", sellData);

        public IRestResponse<SellResponse> RegisterSellRefund(ISellData sellData) => Send<SellResponse>(Method.POST, "sell_refund", sellData);

        public IRestResponse<Check> GetCheck(string uuid) => Send<Check>(Method.GET, "report/" + uuid, null);

        private IRestResponse<T> Send<T>(Method method, string operation, object body) where T : class
        {
            var tokenRequest = new RestRequest("possystem/v4/getToken", Method.POST);
            tokenRequest.AddParameter("application/json", new { login = config.Login, pass = config.Pwd }.ToJson(), ParameterType.RequestBody);
            var tokenAnswer = client.Execute(tokenRequest);
            var token = Read<TokenResponse>(tokenAnswer).Data?.Token;
            if (token == null)
                return Read<T>(tokenAnswer);

            var version = FFDVersion == FFDVersion.Ffd105 ? "v4" : "v5";
            var request = new RestRequest($"possystem/{version}/{config.GroupCode}/{operation}", method);
            request.AddHeader("Token", token);
            if (body != null)
                request.AddParameter("application/json", body.ToJson(), ParameterType.RequestBody);

            return Read<T>(client.Execute(request));
        }

        private IRestResponse<T> Read<T>(IRestResponse answer) where T : class
        {
            logger?.Debug("ATOL {Resource}: {StatusCode} {Content}", answer.Request?.Resource, (int)answer.StatusCode, answer.Content);
            T data = null;
            try
            {
                data = JsonConvert.DeserializeObject<T>(answer.Content ?? string.Empty);
            }
            catch (JsonException e)
            {
                logger?.Error(e, "ATOL answer is not JSON: {Content}", answer.Content);
            }

            return new RestResponse<T>
            {
                Request = answer.Request,
                Content = answer.Content,
                StatusCode = answer.StatusCode,
                ResponseStatus = answer.ResponseStatus,
                ErrorMessage = answer.ErrorMessage,
                ErrorException = answer.ErrorException,
                Data = data
            };
        }

        private class TokenResponse
        {
            [JsonProperty("token")]
            public string Token { get; set; }
        }
    }
}
