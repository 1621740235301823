using Newtonsoft.Json.Linq;
using Plugin.SailPlay.App.Helpers.Config;
using RestSharp;
using System;

namespace Plugin.SailPlay.App.Helpers
{
    /// <summary>
    /// Asks the loyalty service whether a promo code applies, for the given phone when there is one.
    /// </summary>
    public static class PromocodeHelper
    {
        public enum PromocodeStatus
        {
            NotFound,
            Applied,
        }

        /// <summary>
        /// No answer from the service counts as NotFound.
        /// </summary>
        public static PromocodeStatus CheckPromocode(string promocode, string phone)
        {
            var request = new RestRequest("promocodes/check").AddQueryParameter("code", promocode);

            if (!string.IsNullOrEmpty(phone))
            {
                request.AddQueryParameter("phone", phone);
            }

            var response = new RestClient(new SailPlayConfigLoader().Load(true).ApiUrl).Execute(request);
            var answer = response.IsSuccessful ? JObject.Parse(response.Content).Value<string>("status") : null;

            return Enum.TryParse(answer, out PromocodeStatus status) ? status : PromocodeStatus.NotFound;
        }
    }
}
