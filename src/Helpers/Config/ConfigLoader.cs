using Newtonsoft.Json;
using System.IO;

namespace Plugin.SailPlay.App.Helpers.Config
{
    /// <summary>
    /// Reads &lt;TypeName&gt;.json beside the plug-in assembly once and keeps it; reload reads the
    /// file again.
    /// </summary>
    public abstract class ConfigLoader<T>
    {
        private static T _config;

        internal static string FilePath =>
            Path.Combine(Path.GetDirectoryName(typeof(T).Assembly.Location), typeof(T).Name + ".json");

        public T Load(bool reload = false)
        {
            if (_config is null || reload)
            {
                _config = JsonConvert.DeserializeObject<T>(File.ReadAllText(FilePath));
            }

            return _config;
        }
    }

    public class PluginConfigLoader : ConfigLoader<PluginConfig>
    {
    }

    public class SailPlayConfigLoader : ConfigLoader<SailPlayConfig>
    {
    }
}
