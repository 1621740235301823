/*
 * Every 10 minutes, checks connectivity by pinging two public hosts. The time of each failed check
 * is kept in memory. Once a later check succeeds, each kept time is logged as a warning and the
 * list is cleared, so outages appear in the log only after the connection is back.
 */
using Awesome.Worker.Base;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;

namespace Plugin.SailPlay.App.Workers
{
    public class InternetConnectionCheckWorker : BaseWorker
    {
        /// <summary>
        /// Times of failed checks in the order they happened, held only in memory.
        /// </summary>
        private readonly List<DateTime> _timeOfLostPings;
        public InternetConnectionCheckWorker() : base(
            nameof(InternetConnectionCheckWorker), TimeSpan.FromMinutes(10), Serilog.Log.Logger) 
        {
            _timeOfLostPings = new List<DateTime>();
            Start();
        }

        public override void Elapsed()
        {
            try
            {
                if (IsInternetAvailable())
                {
                    _timeOfLostPings.ForEach(item =>
                    {
                        Serilog.Log.Warning("The Internet was not available at the time of the check: {TimeOfLostPing}", item);
                    });
                    _timeOfLostPings.Clear();
                }
                else
                {
                    _timeOfLostPings.Add(DateTime.Now);
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, ex.Message);
            }
        }

        internal bool IsInternetAvailable()
        {
            var hosts = new[] { "www.google.com", "www.sailplay.com" };

            // Select is lazy and Any stops at the first true, so the second host is pinged only
            // when the first one fails.
            return hosts.Select(IsHostAvailable).Any(item => item);
        }

        internal bool IsHostAvailable(string hostName)
        {
            try
            {
                using var ping = new Ping();

                var reply = ping.Send(hostName);

                // A reply such as a timeout returns false. Only PingException is caught here;
                // other exceptions reach the catch in Elapsed.
                return reply.Status == IPStatus.Success;
            }
            catch (PingException)
            {
                return false;
            }
        }
    }
}
