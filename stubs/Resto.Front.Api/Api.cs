// Stand-in for the restaurant front end's plug-in API (Resto.Front.Api), which cannot be had here:
// only the types and members the plug-in calls. FrontHost in Host/ is the in-memory host behind it.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    /// <summary>
    /// The class the host creates; it takes the host's services in its constructor and is disposed
    /// when the host unloads it.
    /// </summary>
    public interface IFrontPlugin : IDisposable
    {
    }

    /// <summary>
    /// What the host hands to the plug-in it creates.
    /// </summary>
    public interface IPluginHost
    {
        IOperationService Operations { get; }

        INotificationService Notifications { get; }

        IPluginIntegrationService Integration { get; }

        ICredentials Credentials { get; }
    }

    public interface IOperationService
    {
        IReadOnlyList<IOrder> GetOrders();

        IOrder GetOrderById(Guid orderId);

        IEditSession CreateEditSession();

        void SubmitChanges(ICredentials credentials, IEditSession session);

        /// <summary>
        /// Null when the order holds nothing under the key.
        /// </summary>
        string TryGetOrderExternalDataByKey(Guid orderId, string key);

        IClient GetClientById(Guid clientId);

        void AddErrorMessage(string message, string source);

        void AddErrorMessage(string message, string source, TimeSpan timeout);

        void AddNotificationMessage(string message, string source);

        IReadOnlyList<IPaymentType> GetPaymentTypes();

        IPrinterRef TryGetDocumentPrinter();

        void Print(IPrinterRef printer, Document document);
    }

    /// <summary>
    /// Changes made in a session are applied on SubmitChanges.
    /// </summary>
    public interface IEditSession
    {
        void AddOrderExternalData(string key, string value, IOrder order);
    }

    public interface INotificationService
    {
        IObservable<EntityChangedEventArgs<IOrder>> OrderChanged { get; }

        IObservable<IOrder> OrderStorned { get; }
    }

    public interface IPluginIntegrationService
    {
        IDisposable AddButton(Button button);

        IDisposable AddButtonOnClosedOrderView(ButtonOnClosedOrderView button);

        string GetConfigsDirectoryPath();

        string GetDataStorageDirectoryPath();
    }

    public interface ILicensingService
    {
    }

    public interface ILog
    {
    }

    public interface IReceiptPrinter
    {
    }
}

namespace Resto.Front.Api.Extensions
{
    public static class NotificationServiceExtensions
    {
        public static IDisposable SubscribeOnOrderStorning(this INotificationService notificationService, Action<IOrder> handler)
        {
            return notificationService.OrderStorned.Subscribe(handler);
        }
    }
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
        void ShowOkPopup(string title, string message);

        void ShowErrorPopup(string message);

        /// <summary>
        /// Null when the user cancels.
        /// </summary>
        string ShowKeyboard(string title, string text, bool isMultiline);
    }

    public class Button
    {
        public Button(string caption, Action<IViewManager, IReceiptPrinter> action)
        {
            Caption = caption;
            Action = action;
        }

        public string Caption { get; }

        public Action<IViewManager, IReceiptPrinter> Action { get; }
    }

    public class ButtonOnClosedOrderView
    {
        public ButtonOnClosedOrderView(string caption, Action<IOrder, Data.Device.ICashRegisterInfo, IViewManager> action)
        {
            Caption = caption;
            Action = action;
        }

        public string Caption { get; }

        public Action<IOrder, Data.Device.ICashRegisterInfo, IViewManager> Action { get; }
    }
}
