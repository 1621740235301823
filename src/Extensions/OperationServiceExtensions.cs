using Resto.Front.Api;
using Resto.Front.Api.Data.Payments;
using System.Linq;

namespace Plugin.SailPlay.App.Extensions
{
    public static class OperationServiceExtensions
    {
        /// <summary>
        /// The host payment type named "SailPlay", with which bonus discounts are paid.
        /// </summary>
        public static PaymentType GetSailPlayDiscountPaymentType(this IOperationService operationService) =>
            operationService.GetPaymentTypes().FirstOrDefault(x => x.Name == "SailPlay");
    }
}
