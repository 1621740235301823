/*
 * Table-driven checks of the input validators, where each case gives a value and whether Validate
 * should accept it.
 */
using Plugin.SailPlay.App.Validators;
using Xunit;

namespace Plugin.SailPlay.App.Tests
{
    public class ValidatorTests
    {
        /// <summary>
        /// The 31-character value must fail, so the length limit lies below 31; null and "ab\n"
        /// fail too.
        /// </summary>
        [Theory]
        [InlineData("SALE10", true)]
        [InlineData("ab\n", false)]
        [InlineData("1234567890123456789012345678901", false)]
        [InlineData(null, false)]
        public void ActionSelectPromocodeChecksLength(string value, bool valid) =>
            Assert.Equal(valid, new ActionSelectPromocodeValidator().Validate(value).IsValid);

        /// <summary>
        /// A trailing newline still passes, but a GUID with non-hex characters or a link on another
        /// host fails.
        /// </summary>
        [Theory]
        [InlineData("https://premium.mts.ru/bonus/3f2504e0-4f89-11d3-9a0c-0305e82c3301\n", true)]
        [InlineData("https://premium.mts.ru/bonus/zzzzzzzz-4f89-11d3-9a0c-0305e82c3301", false)]
        [InlineData("https://example.com/bonus/3f2504e0-4f89-11d3-9a0c-0305e82c3301", false)]
        public void BonusLinkNeedsHostAndHexGuid(string value, bool valid) =>
            Assert.Equal(valid, new BonusLinkValidator().Validate(value).IsValid);

        /// <summary>
        /// Exactly ten characters pass; nine characters or null fail.
        /// </summary>
        [Theory]
        [InlineData("1234567890", true)]
        [InlineData("123456789", false)]
        [InlineData(null, false)]
        public void CardNumberIsTenCharacters(string value, bool valid) =>
            Assert.Equal(valid, new CardNumberValidator().Validate(value).IsValid);

        /// <summary>
        /// A GUID after @ passes only when &amp;sum= follows it; a bare GUID, or text that is not a
        /// GUID, fails.
        /// </summary>
        [Theory]
        [InlineData("@3f2504e0-4f89-11d3-9a0c-0305e82c3301&sum=100\n", true)]
        [InlineData("@3f2504e0-4f89-11d3-9a0c-0305e82c3301", false)]
        [InlineData("@not-a-guid&sum=100", false)]
        public void CashbackBarcodeStartsWithGuid(string value, bool valid) =>
            Assert.Equal(valid, new CashbackBarcodeValidator().Validate(value).IsValid);

        /// <summary>
        /// The same 11 digits fail with a leading 0 instead of +7, and +7999123 fails for its
        /// length.
        /// </summary>
        [Theory]
        [InlineData("+79991234567", true)]
        [InlineData("09991234567", false)]
        [InlineData("+7999123", false)]
        public void PhoneNeedsLengthAndRealCountryCode(string value, bool valid) =>
            Assert.Equal(valid, new PhoneValidator().Validate(value).IsValid);
    }
}
