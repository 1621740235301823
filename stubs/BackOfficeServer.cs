// Stand-in for the back office on HttpListener: the fiscal receipt service (POST fiscalization), the
// loyalty API (GET promocodes/check) and the remote settings (GET configs/<file>), with its data
// read from a folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public class BackOfficeServer : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly string _dataFolder;
    private readonly HashSet<string> _externalIds = new();

    public BackOfficeServer(string dataFolder, string url = "http://localhost:5080/")
    {
        _dataFolder = dataFolder;
        _listener.Prefixes.Add(url);
        _listener.Start();
        Task.Run(Serve);
    }

    private async Task Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }

            var (status, body) = Answer(context.Request);
            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body));
            context.Response.Close();
        }
    }

    private (int, string) Answer(HttpListenerRequest request)
    {
        var path = request.Url.AbsolutePath.Trim('/');

        if (request.HttpMethod == "POST" && path == "fiscalization")
        {
            var receipt = JObject.Parse(new StreamReader(request.InputStream).ReadToEnd());
            lock (_externalIds)
            {
                if (!_externalIds.Add(receipt.Value<string>("externalId")))
                    return (409, "");
            }
            Console.WriteLine($"Receipt accepted:{Environment.NewLine}{receipt}");
            return (202, "");
        }

        if (path == "promocodes/check")
        {
            var code = request.QueryString["code"];
            var phone = request.QueryString["phone"];
            var applied = JArray.Parse(File.ReadAllText(Path.Combine(_dataFolder, "promocodes.json")))
                .Any(x => x.Value<string>("code") == code && (x["phone"] is null || x.Value<string>("phone") == phone));
            return (200, new JObject { ["status"] = applied ? "Applied" : "NotFound" }.ToString());
        }

        var file = Path.Combine(_dataFolder, path);
        return path.StartsWith("configs/") && File.Exists(file) ? (200, File.ReadAllText(file)) : (404, "");
    }

    public void Dispose() => _listener.Close();
}
