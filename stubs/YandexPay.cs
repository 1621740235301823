// Stand-in for the quick-pay SDK's extensions (YandexPay.Sdk.Extensions): finds the host payment
// type named "Yandex Pay".
using System.Linq;
using Resto.Front.Api;
using Resto.Front.Api.Data.Payments;

namespace YandexPay.Sdk.Extensions
{
    public static class OperationServiceExtensions
    {
        public static PaymentType GetYandexQuickPayPaymentType(this IOperationService operationService) =>
            operationService.GetPaymentTypes().FirstOrDefault(x => x.Name == "Yandex Pay");
    }
}
