/*
 * Prints a markup element on the terminal's document printer, turning any print failure into a log
 * entry and a ten-second error message instead of an exception.
 */
using Resto.Front.Api;
using Resto.Front.Api.Data.Print;
using System;
using System.Xml.Linq;

namespace AtolPlugin.App.Extensions
{
    public static class OperationServiceExtensions
    {
        public static void Print(this IOperationService operationService, XElement element)
        {
            if (operationService == null)
            {
                throw new ArgumentNullException(nameof(operationService));
            }

            // The printer is looked up before the try, so an exception here still reaches the
            // caller.
            IPrinterRef printer = operationService.TryGetDocumentPrinter();

            try
            {
                var document = new Document { Markup = element };
                operationService.Print(printer, document);

                PluginContext.Logger.Information("Document print: {@DocumentMarkup}", document.Markup);
            }
            catch (Exception ex)
            {
                // Failures are logged at information level and shown to the cashier, and the
                // caller is never told that printing failed.
                PluginContext.Logger.Information("Печать чека не доступна из-за ошибки. Ошибка: {Error}", ex.Message);
                operationService.AddErrorMessage($"Печать чека не доступна из-за ошибки. Ошибка: {ex.Message}",
                    "Принтер Атол",
                    TimeSpan.FromSeconds(10));
            }
        }
    }
}
