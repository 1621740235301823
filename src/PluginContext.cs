using LazyCache;
using Ninject;
using Plugin.SailPlay.App.Helpers.Config;
using Resto.Front.Api;

namespace Plugin.SailPlay.App
{
    /// <summary>
    /// What the plug-in's parts share: the host's operations, the cache, the IoC kernel and the
    /// remote settings service.
    /// </summary>
    public static class PluginContext
    {
        public static IOperationService Operations => Resto.Front.Api.PluginContext.Operations;

        public static IAppCache AppCache { get; } = new CachingService();

        public static IKernel Kernel { get; } = new StandardKernel();

        public static RemoteConfigService RemoteConfigService { get; } = new RemoteConfigService();
    }
}
