/*
 * Accepts a promocode of 3 to 30 characters, after null becomes empty and newlines are removed,
 * only when PromocodeHelper reports it as Applied. The optional phone given to the constructor is
 * passed along to that check.
 */
using FluentValidation;
using Serilog;
using System;
using Plugin.SailPlay.App.Helpers;

namespace Plugin.SailPlay.App.Validators
{
    public class PromocodeValidator : AbstractValidator<string>
    {
        private readonly string _phone;
        /// <summary>
        /// The phone may be null; it is stored and forwarded unchanged to
        /// PromocodeHelper.CheckPromocode.
        /// </summary>
        public PromocodeValidator(string phone = null)
        {
            _phone = phone;

            RuleFor(item => item)
                .NotNull()
                .NotEmpty()
                .Length(3, 30)
                .Must(BeAValidPromocode);
        }

        public new FluentValidation.Results.ValidationResult Validate(string context)
        {
            context = context ?? string.Empty;

            context = context.Replace("\n", "");

            return base.Validate(context);
        }

        private bool BeAValidPromocode(string promocode)
        {
            // Only the Applied status passes; every other status returned by CheckPromocode fails
            // the rule.
            return PromocodeHelper.CheckPromocode(promocode, _phone) == PromocodeHelper.PromocodeStatus.Applied;
        }
    }
}
