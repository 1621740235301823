/*
 * Accepts a scanned barcode only when its part before the first '&' parses as a Guid once every
 * '@' is removed. Null becomes an empty string after newlines are stripped, and fails NotEmpty.
 */
using FluentValidation;
using Serilog;
using System;

namespace Plugin.SailPlay.App.Validators
{
    public class CashbackBarcodeValidator : AbstractValidator<string>
    {
        public new FluentValidation.Results.ValidationResult Validate(string context)
        {
            context = context ?? string.Empty;

            context = context.Replace("\n", "");

            return base.Validate(context);
        }

        public CashbackBarcodeValidator()
        {
            RuleFor(item => item)
                .NotNull()
                .NotEmpty()
                .Must(ContainsGuid);
        }

        private bool ContainsGuid(string barcode)
        {
            // Both '@' and '&' must be present. For example, "@<guid>&123" passes, while a bare
            // "<guid>" fails even though it is a valid Guid.
            if (barcode.Contains("@") && barcode.Contains("&"))
            {
                barcode = barcode.Replace("@", "");//Это сканируемый штрих код, если использовать то что идет с ришевика с символом @ то будет ошибка в типе
                // Guid.TryParse also takes braced or hyphen-free forms, so any of those before the
                // '&' passes.
                if (Guid.TryParse(barcode.Split('&')[0], out _))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
