using RestSharp;
using System;
using System.IO;

namespace Plugin.SailPlay.App.Helpers.Config
{
    /// <summary>
    /// Fetches both settings files from PluginConfig.RemoteConfigUrl and writes them over the local
    /// ones; a failed fetch throws and leaves the local file as it was.
    /// </summary>
    public class RemoteConfigService
    {
        public void GetAndSaveRemoteConfigs()
        {
            var client = new RestClient(new PluginConfigLoader().Load().RemoteConfigUrl);

            foreach (var path in new[] { ConfigLoader<PluginConfig>.FilePath, ConfigLoader<SailPlayConfig>.FilePath })
            {
                var response = client.Execute(new RestRequest(Path.GetFileName(path)));

                if (!response.IsSuccessful)
                {
                    throw new InvalidOperationException(
                        $"Не удалось получить {Path.GetFileName(path)}: {response.StatusCode}", response.ErrorException);
                }

                File.WriteAllText(path, response.Content);
            }
        }
    }
}
