/*
 * Every 20 seconds, finds closed orders last changed on this terminal that are not yet flagged as
 * fiscalized and that hold a Yandex quick-pay payment, and posts each one to the ATOL connector.
 * For each order, it builds items from the order, zeroes item discounts when no SailPlay discount
 * payment is present, and groups VAT by percent. An order is flagged in its external data when the
 * response is Accepted or Conflict. Unflagged orders, including ones that failed, are picked up
 * again on a later tick. Payment-type ids are read at construction and again at every tick.
 */
using Awesome.Worker.Base;
using Clients.AtolConnector.Clients;
using Clients.AtolConnector.Models;
using Plugin.SailPlay.App.Extensions;
using Plugin.SailPlay.App.Extensions.Order;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Helpers.Config;
using Plugin.SailPlay.App.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using YandexPay.Sdk.Extensions;

namespace Plugin.SailPlay.App.Workers
{
    public class FiscalizationWorker : BaseWorker
    {
        /// <summary>
        /// External-data key for the flag that stops an order from being sent twice; NotFiscalized
        /// reads it and SetFiscalized writes it.
        /// </summary>
        private const string FiscalizedKey = "Fiscalized?";
        private Guid _yandexPaymentTypeId;
        private Guid _spDiscountTypeId;
        private readonly IOperationService _operationService;
        private readonly IAtolConnectorClient _atolConnectorClient;
        private readonly Guid _currentTerminalId;

        public FiscalizationWorker(IOperationService operationService, IAtolConnectorClient atolConnectorClient) : base(
            nameof(FiscalizationWorker), TimeSpan.FromSeconds(20), Serilog.Log.Logger)
        {
            _operationService = operationService;
            _atolConnectorClient = atolConnectorClient;
            _currentTerminalId = _operationService.GetHostTerminal().Id;
            _yandexPaymentTypeId = _operationService.GetYandexQuickPayPaymentType().Id;
            _spDiscountTypeId = PluginContext.Operations.GetSailPlayDiscountPaymentType().Id;
            Start();
        }

        public override void Elapsed()
        {
            // Ids are re-read each tick, so a payment type replaced after startup is still
            // matched.
            _spDiscountTypeId = PluginContext.Operations.GetSailPlayDiscountPaymentType().Id;
            _yandexPaymentTypeId = _operationService.GetYandexQuickPayPaymentType().Id;
            var settings = new SailPlayConfigLoader().Load(true);
            var departmentId = settings.StoreDepartmentId;
            var ordersForFiscalize = new List<IOrder>();
            // This list is the one that is actually sent. The closedOrders chain below repeats the
            // same filters step by step for logging only, and queries the orders again each time.
            ordersForFiscalize.AddRange(_operationService.GetOrders(false, false)
                .Where(x => x.Status.Equals(OrderStatus.Closed))
                .Where(x => x.LastChangedTerminalId.Equals(_currentTerminalId))
                .Where(NotFiscalized).Where(HaveFiscalizePayments));

            var config = new PluginConfigLoader().Load(true);

            Logger.Information("Включена ли фискализация для YandexPay: {Config}, ID яндекс оплаты: {YaId}",
                config.FiscalizeYandexPayment, _yandexPaymentTypeId);

            var closedOrders = _operationService
                .GetOrders(false, false)
                .Where(x => x.Status.Equals(OrderStatus.Closed));

            Logger.Information("Все закрытые заказы: {Orders}", closedOrders.ToList().Select(x => $"{x.Number}:{x.Id}"));

            closedOrders = closedOrders
                .Where(x => x.LastChangedTerminalId.Equals(_currentTerminalId));

            Logger.Information("Все закрытые заказы с текущего терминала: {Orders}", closedOrders.ToList().Select(x => $"{x.Number}:{x.Id}"));

            closedOrders = closedOrders.Where(NotFiscalized);

            Logger.Information("Все закрытые заказы с текущего терминала которые не были фискализированы ранее: {Orders}",
                closedOrders.ToList().Select(x => $"{x.Number}:{x.Id}, типы оплат: ${string.Join(", ", x.Payments.Select(p => p.Type.Id))}"));

            closedOrders = closedOrders.Where(HaveFiscalizePayments);

            Logger.Information("Все закрытые заказы с текущего терминала которые не были фискализированы ранее и имеют платеж ЯПей: {Orders}",
                closedOrders.ToList().Select(x => $"{x.Number}:{x.Id}"));

            Logger.Information("На фискализацию будут отправлены заказы: {Orders}", ordersForFiscalize.Select(x => $"{x.Number}:{x.Id}"));

            foreach (var order in ordersForFiscalize)
            {
                try
                {
                    var fiscalizationItems = order.GetFiscalizationItems();

                    // A null item list skips the order without flagging it, so it is retried on
                    // the next tick.
                    if (fiscalizationItems is null)
                    {
                        Logger.Error("Не удалось собрать данные для фискализации по заказу {Id}", order.Id);
                        continue;
                    }

                    var spDiscount = order.Payments.FirstOrDefault(x => x.Type.Id.Equals(_spDiscountTypeId));

                    if (spDiscount is null)
                    {
                        // Without a SailPlay discount payment, every item's Discount is set to 0
                        // before amounts and VAT groups are built.
                        fiscalizationItems.ForEach(x => x.Discount = 0);
                    }

                    var fiscalizationBody = new FiscaliztionAdvance
                    {
                        Source = "iiko_plugin",
                        ExternalId = $"ORDER-{order.Id}",
                        Order = new()
                        {
                            Number = order.Number.ToString(),
                            Date = DateTime.SpecifyKind(order.CloseTime.Value, DateTimeKind.Local),
                        },
                        Amount = fiscalizationItems.Sum(x => x.Amount),
                        Customer = new FiscalizationCustomer
                        {
                            Email = order.GetGuestEmail(PluginContext.AppCache),
                        },
                        StoreDepartmentId = departmentId.ToString(),
                        VatGroups = CalculateVatGroups(fiscalizationItems),
                    };

                    var response = _atolConnectorClient.PostFiscalization(fiscalizationBody);

                    var statusCode = response?.StatusCode;

                    // Accepted or Conflict flags the order. Any other status, or a null response,
                    // leaves it unflagged for the next tick.
                    if (statusCode is not null && statusCode.Equals(HttpStatusCode.Accepted) || statusCode.Equals(HttpStatusCode.Conflict))
                    {
                        SetFiscalized(order);
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Не удалось отправить заказ на фискализацию");
                }
            }
        }

        /// <summary>
        /// Sums item amounts per VAT percent, keeping groups in first-seen order, then computes
        /// each group's VatSum from its total.
        /// </summary>
        private List<VatGroup> CalculateVatGroups(List<FiscalizationItem> fiscalizationItems)
        {
            List<VatGroup> vatGroups = new();

            foreach (var fiscalizationItem in fiscalizationItems)
            {
                // Items without a percent share one group, because lifted == treats two nulls as
                // equal.
                var existingVatGroup = vatGroups.FirstOrDefault(x => x.VatPercent == fiscalizationItem.VatPercent);
                if (existingVatGroup is not null)
                {
                    existingVatGroup.Amount += fiscalizationItem.Amount;
                }
                else
                {
                    vatGroups.Add(new()
                    {
                        VatPercent = (int?)fiscalizationItem.VatPercent,
                        Amount = fiscalizationItem.Amount,
                    });
                }
            }

            vatGroups.ForEach(x =>
                {
                    if (x.VatPercent != null)
                    {
                        // Takes the VAT part of an amount that already includes VAT. For example,
                        // 120 at 20 gives 120 × 20 / 120 = 20.00. Groups with a null percent keep
                        // no VatSum.
                        x.VatSum = Math.Round(x.Amount * x.VatPercent.Value / (x.VatPercent.Value + 100), 2, MidpointRounding.AwayFromZero);
                    }
                }
            );

            return vatGroups;
        }

        private bool NotFiscalized(IOrder order) => !order.GetExternalData<bool>(FiscalizedKey);

        private void SetFiscalized(IOrder order) => order.TrySetExternalData(FiscalizedKey, true);

        private bool HaveFiscalizePayments(IOrder order)
        {
            // Config is reloaded for every order filtered, so a change to FiscalizeYandexPayment
            // takes effect on the next tick.
            var config = new PluginConfigLoader().Load(true);

            bool isFiscalizePaymentFound = false;

            // When FiscalizeYandexPayment is off, this returns false for every order, so nothing
            // is sent.
            if (config.FiscalizeYandexPayment)
            {
                isFiscalizePaymentFound = order.Payments.Any(x => x.Type.Id.Equals(_yandexPaymentTypeId));
            }

            return isFiscalizePaymentFound;
        }
    }
}
