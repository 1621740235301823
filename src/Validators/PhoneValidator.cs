/*
 * Validates phone numbers by length and by whether they start with a calling code that
 * libphonenumber recognises. PhoneValidator strips '+' and requires 11 or 12 characters. It then
 * tries the first four, three, two and one characters as a country code through
 * PhoneCountryCodeValidator, which parses the digits and asks PhoneNumberUtil for a region.
 */
using FluentValidation;
using PhoneNumbers;
using Serilog;
using System;

namespace Plugin.SailPlay.App.Validators
{
    /// <summary>
    /// Passes only digits that form a real country calling code, as libphonenumber knows them.
    /// </summary>
    public class PhoneCountryCodeValidator : AbstractValidator<string>
    {
        public PhoneCountryCodeValidator()
        {
            // A leading zero is refused because int.TryParse would drop it. "ZZ" is
            // libphonenumber's code for an unknown region.
            RuleFor(item => item)
                .Must(code => !code.StartsWith("0") && int.TryParse(code, out var number)
                    && PhoneNumberUtil.GetInstance().GetRegionCodeForCountryCode(number) != "ZZ");
        }

        public new FluentValidation.Results.ValidationResult Validate(string context)
        {
            context = context ?? string.Empty;

            context = context.Replace("+", string.Empty);

            return base.Validate(context);
        }
    }

    public class PhoneValidator : AbstractValidator<string>
    {
        public PhoneValidator()
        {
            RuleFor(item => item)
                .NotNull()
                .NotEmpty()
                .Length(11, 12)
                .Must(CheckRealCountryCode);
        }

        public new FluentValidation.Results.ValidationResult Validate(string context)
        {
            context = context ?? string.Empty;

            // '+' is removed before the length check, so "+79991234567" counts as 11 characters.
            context = context.Replace("+", string.Empty);

            return base.Validate(context);
        }

        /// <summary>
        /// Passes on the first recognised prefix, longest first. For 79991234567, the prefixes
        /// 7999, 799 and 79 fail, and 7 passes.
        /// </summary>
        private bool CheckRealCountryCode(string value)
        {
            // Keeps Substring(0, 4) from throwing on short values, and refuses anything of four
            // characters or fewer.
            if (value.Length <= 4)
            {
                return false;
            }

            var validator = new PhoneCountryCodeValidator();

            if (validator.Validate(value.Substring(0, 4)).IsValid)
            {
                return true;
            }

            if (validator.Validate(value.Substring(0, 3)).IsValid)
            {
                return true;
            }

            if (validator.Validate(value.Substring(0, 2)).IsValid)
            {
                return true;
            }

            if (validator.Validate(value.Substring(0, 1)).IsValid)
            {
                return true;
            }

            return false;
        }
    }
}
