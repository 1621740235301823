/*
 * Every 10 minutes, asks the remote-config service to fetch and save configs, logging any
 * exception instead of letting it leave Elapsed.
 */
using Awesome.Worker.Base;
using Serilog;
using System;

namespace Plugin.SailPlay.App.Workers
{
    public class RemoteConfigWorker : BaseWorker
    {
        public RemoteConfigWorker() : base(nameof(RemoteConfigWorker), TimeSpan.FromMinutes(10), Serilog.Log.Logger)
        {
            Start();
        }

        public override void Elapsed()
        {
            try
            {
                PluginContext.RemoteConfigService.GetAndSaveRemoteConfigs();
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }
    }
}
