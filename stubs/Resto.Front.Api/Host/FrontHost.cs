// Stand-in for the restaurant front end that loads the plug-in (the host program is not rebuilt):
// a plain in-memory host behind the API's interfaces. It holds orders and their external data, fires
// order-changed and storno notifications, keeps the buttons added so they can be pressed, and writes
// each message, popup, printed document and applied external-data change to standard output.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.Host
{
    public class FrontHost : IPluginHost, IOperationService, INotificationService, IPluginIntegrationService, IViewManager,
        ICredentials, IPrinterRef, ICashRegisterInfo
    {
        private readonly string folder;
        private readonly List<Order> orders = new List<Order>();
        private readonly Subject<EntityChangedEventArgs<IOrder>> orderChanged = new Subject<EntityChangedEventArgs<IOrder>>();
        private readonly Subject<IOrder> orderStorned = new Subject<IOrder>();

        /// <param name="folder">The host's configs and data-storage folder.</param>
        public FrontHost(string folder)
        {
            this.folder = folder;
        }

        public List<Customer> Customers { get; } = new List<Customer>();

        public List<PaymentTypeInfo> PaymentTypes { get; } = new List<PaymentTypeInfo>();

        public List<Button> Buttons { get; } = new List<Button>();

        public List<ButtonOnClosedOrderView> ClosedOrderButtons { get; } = new List<ButtonOnClosedOrderView>();

        /// <summary>
        /// Every line the host has written.
        /// </summary>
        public List<string> Output { get; } = new List<string>();

        public IOperationService Operations => this;

        public INotificationService Notifications => this;

        public IPluginIntegrationService Integration => this;

        public ICredentials Credentials => this;

        public IObservable<EntityChangedEventArgs<IOrder>> OrderChanged => orderChanged;

        public IObservable<IOrder> OrderStorned => orderStorned;

        public void AddOrder(Order order)
        {
            order.Host = this;
            lock (orders)
                orders.Add(order);
        }

        public void CloseOrder(Order order)
        {
            order.Status = OrderStatus.Closed;
            orderChanged.OnNext(new EntityChangedEventArgs<IOrder>(order));
        }

        public void StornoOrder(Order order) => orderStorned.OnNext(order);

        public void PressButtonOnClosedOrder(string caption, IOrder order) =>
            ClosedOrderButtons.First(b => b.Caption == caption).Action(order, this, this);

        public IReadOnlyList<IOrder> GetOrders()
        {
            lock (orders)
                return orders.ToList();
        }

        public IOrder GetOrderById(Guid orderId) => FindOrder(orderId) ?? throw new KeyNotFoundException($"Order {orderId} not found");

        public IEditSession CreateEditSession() => new EditSession();

        /// <summary>
        /// Credentials are ignored here; the session's changes are applied in the order they were
        /// added, and each is written to the output.
        /// </summary>
        public void SubmitChanges(ICredentials credentials, IEditSession session)
        {
            foreach (var change in ((EditSession)session).Changes)
                ApplyExternalData((Order)change.Order, change.Key, change.Value);
        }

        public string TryGetOrderExternalDataByKey(Guid orderId, string key) => FindOrder(orderId)?.GetExternalData(key);

        public IClient GetClientById(Guid clientId) => Customers.FirstOrDefault(c => c.Id == clientId);

        public void AddErrorMessage(string message, string source) => Write($"[error] {source}: {message}");

        /// <summary>
        /// The timeout is ignored in this stub.
        /// </summary>
        public void AddErrorMessage(string message, string source, TimeSpan timeout) => AddErrorMessage(message, source);

        public void AddNotificationMessage(string message, string source) => Write($"[notification] {source}: {message}");

        public IReadOnlyList<IPaymentType> GetPaymentTypes() => PaymentTypes;

        /// <summary>
        /// Always gives the host itself as the printer, and Print writes the markup to the output
        /// instead of printing it.
        /// </summary>
        public IPrinterRef TryGetDocumentPrinter() => this;

        public void Print(IPrinterRef printer, Document document) => Write($"[print]\n{document.Markup}");

        public IDisposable AddButton(Button button) => Keep(Buttons, button);

        public IDisposable AddButtonOnClosedOrderView(ButtonOnClosedOrderView button) => Keep(ClosedOrderButtons, button);

        public string GetConfigsDirectoryPath() => folder;

        public string GetDataStorageDirectoryPath() => folder;

        public void ShowOkPopup(string title, string message) => Write($"[popup] {title}: {message}");

        public void ShowErrorPopup(string message) => Write($"[error popup] {message}");

        /// <summary>
        /// Returns the given text unchanged at once, as if the user confirmed it, so this stub
        /// never cancels with null.
        /// </summary>
        public string ShowKeyboard(string title, string text, bool isMultiline) => text;

        internal void ApplyExternalData(Order order, string key, string value)
        {
            lock (order.ExternalData)
                order.ExternalData[key] = value;
            Write($"[external data] order {order.Id}: {key} = {value}");
        }

        private Order FindOrder(Guid orderId)
        {
            lock (orders)
                return orders.FirstOrDefault(o => o.Id == orderId);
        }

        private IDisposable Keep<T>(List<T> buttons, T button)
        {
            lock (buttons)
                buttons.Add(button);
            return Disposable.Create(() =>
            {
                lock (buttons)
                    buttons.Remove(button);
            });
        }

        private void Write(string line)
        {
            lock (Output)
                Output.Add(line);
            Console.WriteLine(line);
        }

        private class EditSession : IEditSession
        {
            public readonly List<(string Key, string Value, IOrder Order)> Changes = new List<(string, string, IOrder)>();

            public void AddOrderExternalData(string key, string value, IOrder order) => Changes.Add((key, value, order));
        }
    }
}
