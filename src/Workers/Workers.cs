/*
 * Creates the background workers and pushes them as one CompositeDisposable onto the caller's
 * stack, so disposing that entry disposes all four together. FiscalizationWorker reads
 * PluginContext.Operations and PluginContext.Kernel while it is being built, so both must be ready
 * before Initialize is called.
 */
using Clients.AtolConnector.Clients;
using Ninject;
using Serilog;
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace Plugin.SailPlay.App.Workers
{
    public static class Workers
    {
        public static void Initialize(Stack<IDisposable> subscriptions)
        {
            subscriptions.Push(new CompositeDisposable()
            {
                new InternetConnectionCheckWorker(),
                new RemoteConfigWorker(),
                new CheckDepartmentAttributeWorker(),
                new FiscalizationWorker(PluginContext.Operations, PluginContext.Kernel.Get<IAtolConnectorClient>())
            });
        }
    }
}
