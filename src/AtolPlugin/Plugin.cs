/*
 * Pushes the order handlers, the check-printing processor, the config-editor button and the worker
 * set onto the caller's stack, which then owns their disposal.
 */
using System.Collections.Generic;
using System.Reactive.Disposables;
using AtolPlugin.App.Handlers.IikoNotifications;
using AtolPlugin.App.Helpers;
using AtolPlugin.App.Processors;
using AtolPlugin.App.UI.Models;
using AtolPlugin.App.UI.ViewModels;
using AtolPlugin.App.UI.Views;
using AtolPlugin.App.Workers;
using Resto.Front.Api.UI;
using System;
using AtolRestClient.Common.Extensions;

namespace AtolPlugin
{
    public static class Plugin
    {
        /// <summary>
        /// The plug-in's public id, also the key of its data on an order.
        /// </summary>
        public const string PublicId = "Resto.Front.Api.AtolPlugin";

        public static void Run(Stack<IDisposable> subscriptions)
        {
            subscriptions.Push(new OrderChangedHandler());
            subscriptions.Push(new OrderStorningHandler());
            subscriptions.Push(new PrintCheckProcessor());
            subscriptions.Push(new AtolConfigEditProcessor());
            // The workers go on last, as one composite entry after the handlers and processors.
            App.Workers.Workers.Initialize(subscriptions);
        }
    }
}
