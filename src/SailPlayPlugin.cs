/*
 * Configures logging, binds the fiscal receipt client in the shared Ninject kernel using the URL
 * from the plug-in settings, and then hands a stack to Workers.Initialize so each started worker
 * can register what must be disposed. Dispose empties that stack before closing the log, so the
 * workers are stopped while logging still works.
 */
using Clients.AtolConnector.Clients;
using Plugin.SailPlay.App.Helpers.Config;
using Resto.Front.Api;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;

namespace Plugin.SailPlay.App
{
    /// <summary>
    /// The plug-in the host loads: sets up the log and the IoC bindings, then starts the workers;
    /// disposing it stops them.
    /// </summary>
    public class SailPlayPlugin : IFrontPlugin
    {
        /// <summary>
        /// Filled by Workers.Initialize; because it is a stack, the last disposable pushed is the
        /// first disposed.
        /// </summary>
        private readonly Stack<IDisposable> _subscriptions = new();

        public SailPlayPlugin()
        {
            var pluginFolder = Path.GetDirectoryName(typeof(SailPlayPlugin).Assembly.Location);
            // Set before any worker is built, because workers such as
            // CheckDepartmentAttributeWorker capture Serilog.Log.Logger in their constructor and
            // would otherwise keep the previous logger; files roll daily under Logs beside the
            // assembly.
            Log.Logger = new LoggerConfiguration()
                .WriteTo.File(Path.Combine(pluginFolder, "Logs", "log-.txt"), rollingInterval: RollingInterval.Day)
                .CreateLogger();

            // Rebind drops any earlier IAtolConnectorClient binding, so creating the plug-in again
            // in the same process replaces the client instead of adding a second binding.
            PluginContext.Kernel.Rebind<IAtolConnectorClient>()
                .ToConstant(new AtolConnectorClient(new PluginConfigLoader().Load().AtolConnectorUrl));

            Workers.Workers.Initialize(_subscriptions);
        }

        public void Dispose()
        {
            while (_subscriptions.Count > 0)
            {
                _subscriptions.Pop().Dispose();
            }

            // Runs only after every disposable has been popped and disposed.
            Log.CloseAndFlush();
        }
    }
}
