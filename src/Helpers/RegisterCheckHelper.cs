/*
 * Registers a sell or refund check with ATOL, repeating the request up to tryCount times with a
 * three-second pause after each failed try. The outcome is read from the response data first and
 * from a parsed error body second. It returns true on success and on answers where resending
 * cannot help. It returns false when tries run out or credentials are rejected, and the handlers
 * queue the check only on false. Some ATOL errors switch off PluginContext.Config.IsEnabled, which
 * the handlers check before sending.
 */
using AtolPlugin.App.Extensions;
using AtolRestClient.Common.Models;
using System;
using System.Threading;
using Newtonsoft.Json;

namespace AtolPlugin.App.Helpers
{
    public class RegisterCheckHelper
    {
        /// <summary>
        /// регистрация чека и изменение состояния конфигурации при определенном ответе Атол
        /// </summary>
        public static bool Register(ISellData sellData, int tryCount, bool isRefund = false)
        {
            // A tryCount of zero or less sends nothing and returns false, and ten tries can block
            // the calling thread for about thirty seconds of pauses.
            for (int i = 0; i < tryCount; i++)
            {
                var response = isRefund
                    ? PluginContext.AtolClient.RegisterSellRefund(sellData)
                    : PluginContext.AtolClient.RegisterSell(sellData);

                ErrorResponse errorResponse = null;
                try
                {
                    errorResponse = response?.Content?.GetObjectFromJson<ErrorResponse>();
                }
                catch (JsonException)
                {
                    // A body that is not JSON, such as a proxy's error page, is no ATOL answer:
                    // the try fails as one without an answer and is logged below with its content.
                }

                if (response.Data?.Uuid != null)
                {
                    if (isRefund)
                    {
                        var message = "Чек отмены заказа отправлен на фискализацию. Uuid " + response.Data?.Uuid;
                        PluginContext.Logger.Information(message);
                        PluginContext.Operations.AddNotificationMessage(message, "Плагин Атол");
                    }
                    else
                    {
                        var guid = isRefund
                                ? Guid.Parse(sellData.ExternalId.Split('_')[0])
                                : Guid.Parse(sellData.ExternalId);

                        // Keeps the returned uuid on the order, since the print button reads a
                        // check uuid from the order to fetch the receipt.
                        PluginContext.Operations.GetOrderById(guid).SetCheckUuid(response.Data.Uuid);

                        PluginContext.Logger.Information("Чек оотправлен на фискализацию. Uuid " + response.Data.Uuid + ".");
                    }

                    return true;
                }
                else if (response.Data?.AtolError != null)
                {
                    PluginContext.Logger.Error(response.Data.AtolError.Text);
                    if (response.Data.AtolError?.Code == 10 || errorResponse.Error.Code == 20)
                    {
                        // неверный логин или пароль в конфигурации
                        PluginContext.Config.IsEnabled = false;
                        PluginContext.Operations.AddErrorMessage($"{response.Data.AtolError.Text}\nПлагин отключен", "Плагин Атол");
                        // The plugin is disabled and false is returned at once, so the check is
                        // queued without spending the remaining tries.
                        return false;
                    }
                    else if (response.Data.AtolError.Code == 0 || response.Data.AtolError.Code == 1 || response.Data.AtolError.Code == 13 ||
                            response.Data.AtolError.Code == 31 || response.Data.AtolError.Code == 32 || response.Data.AtolError.Code == 40)
                    {
                        // некорректная сумма, некорректный установленный НДС
                        // неверно сформированные данные для регистрации чека
                        PluginContext.Operations.AddErrorMessage($"{response.Data.AtolError.Text}", "Плагин Атол");
                        PluginContext.Logger.Error("Uncorrect check data: " + response.Data.AtolError.Text);
                        // Returning true here keeps data that ATOL rejected as malformed out of
                        // the retry queue, since resending the same data would fail again.
                        return true;
                    }
                    else if (response.Data.AtolError?.Code == 33)
                    {
                        // чек ранее уже был добавлен
                        PluginContext.Logger.Error("Was added: " + response.Data.AtolError.Text);
                        // A check that ATOL already holds counts as registered.
                        return true;
                    }

                    // другие ошибки
                    PluginContext.Operations.AddErrorMessage($"{response.Data.AtolError.Text}", "Плагин Атол");
                    // Other ATOL codes fall through to the status log and the pause, then the next
                    // try.
                    PluginContext.Logger.Error($"Unknow error: code {response.Data.AtolError.Code}\n{response.Data.AtolError.Text}");
                }
                else if (errorResponse?.Error != null)
                {
                    if (errorResponse.Error.Code == 0 || errorResponse.Error.Code == 1 || errorResponse.Error.Code == 12 ||
                        errorResponse.Error.Code == 13 || errorResponse.Error.Code == 21 || errorResponse.Error.Code == 40)
                    {
                        // исчерпан лимит по количеству запросов в день - плагин переводится в режим simulator
                        // Нет связи
                        PluginContext.Config.IsEnabled = false;
                        PluginContext.Operations.AddErrorMessage($"{errorResponse.Error.Text}\nПлагин отключен", "Плагин Атол");
                    }
                    else
                    {
                        PluginContext.Operations.AddErrorMessage($"{errorResponse.Error.Text}", "Плагин Атол");
                    }

                    // Codes in this body may disable the plugin but do not end the loop, so the
                    // remaining tries still run.
                    PluginContext.Logger.Error(errorResponse.Error.Text);
                }
                else if (response.ErrorException != null)
                {

                    // A transport failure without any ATOL answer is logged with its exception and
                    // retried.
                    PluginContext.Logger.Error(response.ErrorException, response.ErrorException.Message);

                }

                // Every try that did not return logs the status code and the raw body.
                PluginContext.Logger.Error($"StatusCode: {response.StatusCode}\nContent: {response.Content}");

                Thread.Sleep(3000);
            }

            // Reached when all tries failed or none gave a final answer.
            return false;
        }
    }
}
