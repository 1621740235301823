/*
 * Checks that a promocode string is 3 to 30 characters long. Null is first turned into an empty
 * string, and newline characters are removed before the check.
 */
using FluentValidation;
using Serilog;
using System;

namespace Plugin.SailPlay.App.Validators
{
    public class ActionSelectPromocodeValidator : AbstractValidator<string>
    {
        public ActionSelectPromocodeValidator()
        {
            RuleFor(item => item)
                .NotNull()
                .NotEmpty()
                .Length(3, 30);
        }

        public new FluentValidation.Results.ValidationResult Validate(string context)
        {
            context = context ?? string.Empty;

            // Only "\n" is removed, so a scanned code with a trailing line feed still fits the
            // length range, while a "\r" stays and counts toward the length.
            context = context.Replace("\n", "");

            return base.Validate(context);
        }
    }
}
