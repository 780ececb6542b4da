/*
 * Starts the check registration worker in running mode and hands it to the caller's stack inside a
 * composite disposable.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace AtolPlugin.App.Workers
{
    public static class Workers
    {
        public static void Initialize(Stack<IDisposable> subscriptions)
        {
            subscriptions.Push(new CompositeDisposable
            {
                new RegisterCheckWorker(true),
            });
        }
    }
}
