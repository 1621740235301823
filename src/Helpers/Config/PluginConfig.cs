namespace Plugin.SailPlay.App.Helpers.Config
{
    public class PluginConfig
    {
        public bool FiscalizeYandexPayment { get; set; }
        public string AtolConnectorUrl { get; set; }
        public string RemoteConfigUrl { get; set; }
    }

    public class SailPlayConfig
    {
        /// <summary>
        /// 0 means the store department is not set.
        /// </summary>
        public int StoreDepartmentId { get; set; }
        public string ApiUrl { get; set; }
    }
}
