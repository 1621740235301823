using LazyCache;
using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
    public static class OrderSailPlayExtensions
    {
        /// <summary>
        /// The email the guest identification keeps in the cache under the order's id; null when none.
        /// </summary>
        public static string GetGuestEmail(this IOrder order, IAppCache appCache) =>
            appCache.Get<string>(order.Id.ToString());
    }
}
