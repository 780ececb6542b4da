using AtolPlugin.App.Models;
using AtolRestClient.Common.Enums;
using AtolRestClient.Common.Models;

namespace AtolPlugin.App.Extensions
{
    public static class ConfigExtensions
    {
        /// <summary>
        /// Credentials, group code and the FFD version, which selects the receipt format, are passed
        /// on. The base URL is fixed.
        /// </summary>
        public static ClientConfig GetAtolConfig(this IConfig pluginConfig)
        {
            return new ClientConfig
            {
                GroupCode = pluginConfig.GroupCode,
                Login = pluginConfig.Login,
                Pwd = pluginConfig.Pwd,
                FFDVersion = pluginConfig.FFDVersion,
                AtolBaseUrl = Consts.AtolBaseUrl
            };
        }
    }
}
