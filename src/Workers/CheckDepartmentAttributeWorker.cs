using Awesome.Worker.Base;
using Plugin.SailPlay.App.Helpers.Config;
using System;

namespace Plugin.SailPlay.App.Workers
{
    /// <summary>
    /// Every 10 minutes, logs an error while the store department id is not set in the settings.
    /// </summary>
    public class CheckDepartmentAttributeWorker : BaseWorker
    {
        public CheckDepartmentAttributeWorker() : base(
            nameof(CheckDepartmentAttributeWorker), TimeSpan.FromMinutes(10), Serilog.Log.Logger)
        {
            Start();
        }

        public override void Elapsed()
        {
            if (new SailPlayConfigLoader().Load(true).StoreDepartmentId == 0)
            {
                Logger.Error("Не задан StoreDepartmentId в SailPlayConfig.json");
            }
        }
    }
}
