using Clients.AtolConnector.Clients;
using Clients.AtolConnector.Models;
using Newtonsoft.Json;
using Plugin.SailPlay.App.Helpers.Config;
using Plugin.SailPlay.App.Validators;
using Plugin.SailPlay.App.Workers;
using Resto.Front.Api;
using RestSharp;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.SailPlay.App.Tests
{
    /// <summary>
    /// The jobs as the plug-in joins them; each test puts the shipped settings files back.
    /// </summary>
    public class JobTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test restores exactly what was on
        /// disk when it began.
        /// </summary>
        private readonly Dictionary<string, string> _shippedSettings =
            new[] { ConfigLoader<PluginConfig>.FilePath, ConfigLoader<SailPlayConfig>.FilePath }.ToDictionary(x => x, File.ReadAllText);
        /// <summary>
        /// Log.Logger is replaced in the constructor, so each test starts counting from an empty
        /// list.
        /// </summary>
        private readonly LogEvents _log = new();
        /// <summary>
        /// A new fake host for each test, so external data such as a fiscalized flag written by one
        /// test is not seen by the next.
        /// </summary>
        private readonly OperationService _operations =
            JsonConvert.DeserializeObject<OperationService>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "orders.json")));
        private readonly string _freeUrl;

        public JobTests()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            _freeUrl = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
            listener.Stop();
            // The plug-in's PluginContext.Operations forwards to this static, so code reached
            // through it sees this test's orders.
            Resto.Front.Api.PluginContext.Operations = _operations;
            Log.Logger = new LoggerConfiguration().WriteTo.Sink(_log).CreateLogger();
        }

        public void Dispose()
        {
            foreach (var (path, text) in _shippedSettings)
            {
                File.WriteAllText(path, text);
            }
        }

        /// <summary>
        /// Points every URL at the given base, with the remote settings under configs/, then
        /// reloads the plug-in settings so the static cache does not keep values from an earlier
        /// test; the SailPlay-settings readers shown reload on each use.
        /// </summary>
        private static void WriteSettings(string url, bool fiscalize = true, int departmentId = 0)
        {
            File.WriteAllText(ConfigLoader<PluginConfig>.FilePath, JsonConvert.SerializeObject(new PluginConfig
                { FiscalizeYandexPayment = fiscalize, AtolConnectorUrl = url, RemoteConfigUrl = url + "configs/" }));
            File.WriteAllText(ConfigLoader<SailPlayConfig>.FilePath, JsonConvert.SerializeObject(new SailPlayConfig
                { StoreDepartmentId = departmentId, ApiUrl = url }));
            new PluginConfigLoader().Load(true);
        }

        /// <summary>
        /// Serves data from the BackOffice folder on this test's free port; disposing it stops the
        /// listener.
        /// </summary>
        private BackOfficeServer StartBackOffice() => new(Path.Combine(AppContext.BaseDirectory, "BackOffice"), _freeUrl);

        [Fact]
        public void PluginStartsTheWorkersAndLogsToItsFolder()
        {
            var logs = Path.Combine(AppContext.BaseDirectory, "Logs");
            // Old log files are removed so the assertion below can only match files written during
            // this run.
            if (Directory.Exists(logs))
            {
                Directory.Delete(logs, true);
            }
            WriteSettings(_freeUrl);
            var order = _operations.Orders[0];

            using (StartBackOffice())
            using (new SailPlayPlugin())
            {
                for (var i = 0; i < 60 && _operations.GetOrderExternalData(order, "Fiscalized?") is null; i++)
                {
                    Thread.Sleep(500);
                }
            }

            Assert.Equal("true", _operations.GetOrderExternalData(order, "Fiscalized?"));
            // Expects a line containing 101: followed by the order id in a daily log file under
            // Logs.
            Assert.Contains(Directory.GetFiles(logs), x => File.ReadAllText(x).Contains($"101:{order.Id}"));
        }

        [Theory]
        [InlineData(HttpStatusCode.Accepted)]
        [InlineData(HttpStatusCode.Conflict)]
        public void FiscalizationSendsClosedQuickPayOrdersOfThisTerminalUntilAccepted(HttpStatusCode accepted)
        {
            WriteSettings(_freeUrl, departmentId: 7);
            var client = new RecordingClient { Status = HttpStatusCode.InternalServerError };
            using var worker = new FiscalizationWorker(_operations, client);

            worker.Elapsed();
            // Only these two orders from orders.json qualify, in this order; ExternalId is ORDER-
            // followed by the order id.
            Assert.Equal(new[] { "ORDER-bbbbbbbb-0000-0000-0000-000000000101", "ORDER-bbbbbbbb-0000-0000-0000-000000000102" },
                client.Bodies.Select(x => x.ExternalId));
            var withoutBonus = client.Bodies[0];
            // The department id from the settings is sent as a string.
            Assert.Equal((295m, "7"), (withoutBonus.Amount, withoutBonus.StoreDepartmentId));
            // VatSum is the VAT inside each gross group: 240 × 20 / 120 = 40 and 55 × 10 / 110 =
            // 5, and 240 + 55 gives the 295 total.
            Assert.Collection(withoutBonus.VatGroups,
                x => Assert.Equal((20, 240m, 40m), (x.VatPercent.Value, x.Amount, x.VatSum.Value)),
                x => Assert.Equal((10, 55m, 5m), (x.VatPercent.Value, x.Amount, x.VatSum.Value)));
            Assert.Equal(349.9m, client.Bodies[1].Amount);
            // The expected VAT sum is rounded to two decimals.
            Assert.Equal(41.67m, client.Bodies[1].VatGroups[0].VatSum);

            client.Status = accepted;
            worker.Elapsed();
            Assert.Equal(4, client.Bodies.Count);

            worker.Elapsed();
            Assert.Equal(4, client.Bodies.Count);
        }

        [Fact]
        public void FiscalizationSendsNothingWhileSwitchedOff()
        {
            // With FiscalizeYandexPayment off, no body is sent even though the client would accept
            // it.
            WriteSettings(_freeUrl, fiscalize: false);
            var client = new RecordingClient { Status = HttpStatusCode.Accepted };
            using var worker = new FiscalizationWorker(_operations, client);

            worker.Elapsed();

            Assert.Empty(client.Bodies);
        }

        [Fact]
        public void InternetCheckTellsReachableHostsFromUnknownOnes()
        {
            using var worker = new InternetConnectionCheckWorker();

            Assert.True(worker.IsHostAvailable("localhost"));
            // .invalid is a reserved top-level domain that never resolves, so this stays false
            // with or without a network.
            Assert.False(worker.IsHostAvailable("no-such-host.invalid"));
        }

        [Fact]
        public void RemoteSettingsAreSavedAndReadByTheLoaders()
        {
            WriteSettings(_freeUrl);
            using (StartBackOffice())
            {
                PluginContext.RemoteConfigService.GetAndSaveRemoteConfigs();
            }

            // The loaders are reloaded so they read the fetched files rather than their static
            // cache.
            Assert.Equal(42, new SailPlayConfigLoader().Load(true).StoreDepartmentId);
            Assert.Equal("http://localhost:5080/configs/", new PluginConfigLoader().Load(true).RemoteConfigUrl);
        }

        [Fact]
        public void RemoteSettingsWorkerLogsWhenNothingAnswers()
        {
            WriteSettings(_freeUrl);
            // No back office is started, so nothing listens on the free port and the request
            // fails.
            using var worker = new RemoteConfigWorker();

            worker.Elapsed();

            // Exactly one error is expected for the failed fetch.
            Assert.Single(_log, x => x.Level == LogEventLevel.Error);
        }

        [Fact]
        public void DepartmentCheckLogsWhileDepartmentIsNotSet()
        {
            WriteSettings(_freeUrl);
            using var worker = new CheckDepartmentAttributeWorker();
            worker.Elapsed();
            Assert.Single(_log, x => x.Level == LogEventLevel.Error);

            WriteSettings(_freeUrl, departmentId: 7);
            // With department 7 set, no new error is logged, so the count stays at one.
            worker.Elapsed();
            Assert.Single(_log, x => x.Level == LogEventLevel.Error);
        }

        [Fact]
        public void PromocodeIsAskedOfTheLoyaltyService()
        {
            WriteSettings(_freeUrl);
            using (StartBackOffice())
            {
                Assert.True(new PromocodeValidator().Validate("WELCOME10").IsValid);
                Assert.False(new PromocodeValidator().Validate("UNKNOWN1").IsValid);
                Assert.True(new PromocodeValidator("79991234567").Validate("FRIEND500").IsValid);
                Assert.False(new PromocodeValidator("79990000000").Validate("FRIEND500").IsValid);
            }

            Assert.False(new PromocodeValidator().Validate("WELCOME10").IsValid);
        }

        /// <summary>
        /// Records every body and answers with whatever Status holds at that moment, so a test can
        /// switch from failure to success between runs.
        /// </summary>
        private class RecordingClient : IAtolConnectorClient
        {
            public HttpStatusCode Status { get; set; }
            public List<FiscaliztionAdvance> Bodies { get; } = new();

            public RestResponse PostFiscalization(FiscaliztionAdvance body)
            {
                Bodies.Add(body);
                return new RestResponse(new RestRequest()) { StatusCode = Status };
            }
        }

        /// <summary>
        /// Serilog sink that keeps each event, so tests can count them by level.
        /// </summary>
        private class LogEvents : List<LogEvent>, ILogEventSink
        {
            public void Emit(LogEvent logEvent) => Add(logEvent);
        }
    }
}
