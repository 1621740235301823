// Stand-in for the POS host's API (Resto.Front.Api): only the members the plug-in calls, and an
// in-memory OperationService that Newtonsoft fills from a JSON file. The host program is not rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable
    {
    }

    public static class PluginContext
    {
        public static IOperationService Operations { get; set; }
    }

    public class Terminal
    {
        public Guid Id { get; set; }
    }

    public interface IOperationService
    {
        Terminal GetHostTerminal();
        IReadOnlyList<IOrder> GetOrders(bool includeDeleted, bool includeCanceled);
        IReadOnlyList<PaymentType> GetPaymentTypes();
        string GetOrderExternalData(IOrder order, string key);
        void AddOrderExternalData(IOrder order, string key, string value);
    }

    public class OperationService : IOperationService
    {
        public Terminal Terminal { get; set; }
        public List<PaymentType> PaymentTypes { get; set; } = new();
        public List<Order> Orders { get; set; } = new();
        private readonly Dictionary<(Guid, string), string> _externalData = new();

        public Terminal GetHostTerminal() => Terminal;

        /// <summary>
        /// Both flags are ignored in this stub and every order from the JSON is returned, whereas
        /// the host API uses them to decide whether deleted and canceled orders are included.
        /// </summary>
        public IReadOnlyList<IOrder> GetOrders(bool includeDeleted, bool includeCanceled) => Orders;

        public IReadOnlyList<PaymentType> GetPaymentTypes() => PaymentTypes;

        public string GetOrderExternalData(IOrder order, string key)
        {
            lock (_externalData)
                return _externalData.TryGetValue((order.Id, key), out var value) ? value : null;
        }

        public void AddOrderExternalData(IOrder order, string key, string value)
        {
            lock (_externalData)
                _externalData[(order.Id, key)] = value;
        }
    }
}

namespace Resto.Front.Api.Data.Orders
{
    public enum OrderStatus
    {
        New,
        Closed,
    }

    public interface IOrder
    {
        Guid Id { get; }
        int Number { get; }
        OrderStatus Status { get; }
        Guid LastChangedTerminalId { get; }
        DateTime? CloseTime { get; }
        List<OrderItem> Items { get; }
        List<PaymentItem> Payments { get; }
    }

    public class Order : IOrder
    {
        public Guid Id { get; set; }
        public int Number { get; set; }
        public OrderStatus Status { get; set; }
        public Guid LastChangedTerminalId { get; set; }
        public DateTime? CloseTime { get; set; }
        public List<OrderItem> Items { get; set; } = new();
        public List<PaymentItem> Payments { get; set; } = new();
    }

    public class OrderItem
    {
        public decimal Price { get; set; }
        public decimal Amount { get; set; }
        public decimal DiscountSum { get; set; }
        public decimal? VatPercent { get; set; }
    }
}

namespace Resto.Front.Api.Data.Payments
{
    public class PaymentType
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public class PaymentItem
    {
        public PaymentType Type { get; set; }
    }
}
