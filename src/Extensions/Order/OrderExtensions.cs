using Newtonsoft.Json;
using Plugin.SailPlay.App.Models;
using Resto.Front.Api.Data.Orders;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Plugin.SailPlay.App.Extensions.Order
{
    public static class OrderExtensions
    {
        /// <summary>
        /// One item per order item; null when the order has no items.
        /// </summary>
        public static List<FiscalizationItem> GetFiscalizationItems(this IOrder order)
        {
            if (order.Items is null || order.Items.Count == 0)
            {
                return null;
            }

            return order.Items.Select(x => new FiscalizationItem
            {
                Price = x.Price,
                Quantity = x.Amount,
                Discount = x.DiscountSum,
                VatPercent = x.VatPercent,
            }).ToList();
        }

        /// <summary>
        /// Values are kept as JSON in the host's order external data; no value reads as default.
        /// </summary>
        public static T GetExternalData<T>(this IOrder order, string key)
        {
            var json = PluginContext.Operations.GetOrderExternalData(order, key);

            return json is null ? default : JsonConvert.DeserializeObject<T>(json);
        }

        public static bool TrySetExternalData<T>(this IOrder order, string key, T value)
        {
            try
            {
                PluginContext.Operations.AddOrderExternalData(order, key, JsonConvert.SerializeObject(value));
                return true;
            }
            catch (Exception e)
            {
                Log.Error(e, "Не удалось сохранить {Key} в заказе {Id}", key, order.Id);
                return false;
            }
        }
    }
}
