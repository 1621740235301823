/*
 * Accepts only strings of exactly ten characters. Null is turned into an empty string, so it fails
 * NotEmpty instead of throwing.
 */
using FluentValidation;
using Serilog;

namespace Plugin.SailPlay.App.Validators
{
    public class CardNumberValidator : AbstractValidator<string>
    {
        public new FluentValidation.Results.ValidationResult Validate(string context)
        {
            context = context ?? string.Empty;

            return base.Validate(context);
        }

        public CardNumberValidator()
        {
            RuleFor(item => item)
                .NotNull()
                .NotEmpty()
                .Length(10);
        }
    }
}
