/*
 * Accepts a link only when, after newlines are removed, it contains the fixed host name and a
 * GUID-shaped substring. Both checks ignore case. Null becomes an empty string, which fails
 * NotEmpty.
 */
using System.Text.RegularExpressions;
using FluentValidation;
using Serilog;

namespace Plugin.SailPlay.App.Validators
{
    public class BonusLinkValidator : AbstractValidator<string>
    {
        public new FluentValidation.Results.ValidationResult Validate(string context)
        {
            context = context ?? string.Empty;

            context = context.Replace("\n", "");

            return base.Validate(context);
        }

        public BonusLinkValidator()
        {
            RuleFor(item => item)
                .NotNull()
                .NotEmpty()
                .Must(BeAValidHost)
                .Must(BeAValidGuid);
        }

        private bool BeAValidHost(string link)
        {
            // Both sides are lower-cased, so the host is matched in any letter case and anywhere
            // in the string, including the path or query.
            return link.ToLower().Contains("premium.mts.ru".ToLower());
        }

        private bool BeAValidGuid(string link)
        {
            // The GUID pattern is matched against the lower-cased link and accepts hex digits only.
            var regex = "([a-f0-9]{8}-([a-f0-9]{4}-){3}[a-f0-9]{12})";
            // The pattern is not anchored, so a GUID anywhere in the link passes, and extra text
            // around it is allowed.
            return Regex.IsMatch(link.ToLower(), regex);
        }
    }
}
