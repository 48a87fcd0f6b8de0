/*
 * Tests for DataValidator: one per check for what it accepts and how it tidies it, and the rules
 * and branches that reject a value.
 */
using TORROTO.CommonLibrary;
using Xunit;

namespace TORROTO.CommonLibrary.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts with its own validator.
    /// </summary>
    public class DataValidatorTests
    {
        private readonly DataValidator _validator = new DataValidator();

        [Fact]
        public void ValidateNameUpperCasesTheFirstCharacter()
        {
            // Only the first character changes case; "jo-ann" keeps its lower-case "a", giving
            // "Jo-ann".
            Assert.Equal("Jo-ann", _validator.ValidateName("jo-ann"));
            Assert.Equal("O'neil", _validator.ValidateName("o'neil"));
        }

        /// <summary>
        /// Too long, a bad first character, fewer than two letters, a character outside the set,
        /// and a dash with nothing after it.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("abcdefghijklmnopqrstuvwxyz")]
        [InlineData("'jo")]
        [InlineData("j")]
        [InlineData("jo3")]
        [InlineData("jo-")]
        public void ValidateNameRejects(string name)
        {
            // Null is among the rejected inputs, so it yields null rather than an exception.
            Assert.Null(_validator.ValidateName(name));
        }

        [Fact]
        public void ValidateMiddleInitialTakesOneLetter()
        {
            // A lower-case initial is returned upper-cased; a digit or a second letter is
            // rejected.
            Assert.Equal("Q", _validator.ValidateMiddleInitial("q"));
            Assert.Null(_validator.ValidateMiddleInitial("1"));
            Assert.Null(_validator.ValidateMiddleInitial("ab"));
        }

        [Fact]
        public void ValidateNameSuffixReturnsTheSuffixUnchanged()
        {
            // Unlike names, a suffix keeps its case, so "iii" stays lower-case.
            Assert.Equal("Jr.", _validator.ValidateNameSuffix("Jr."));
            Assert.Equal("iii", _validator.ValidateNameSuffix("iii"));
        }

        /// <summary>
        /// Too long, a dash with nothing before it, a comma with nothing after it, and a character
        /// outside the set.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("Junior 1234")]
        [InlineData("-Jr")]
        [InlineData("Jr,")]
        [InlineData("Jr!")]
        public void ValidateNameSuffixRejects(string suffix)
        {
            // The empty string is rejected as well, and "Junior 1234" is eleven characters long.
            Assert.Null(_validator.ValidateNameSuffix(suffix));
        }

        [Fact]
        public void ValidateAddressReturnsTheAddressUnchanged()
        {
            // Digits, a dash, a period, an apostrophe and '#' all pass, and the address comes back
            // exactly as given.
            Assert.Equal("12-14 Main St.", _validator.ValidateAddress("12-14 Main St."));
            Assert.Equal("1 O'Hara Rd #5", _validator.ValidateAddress("1 O'Hara Rd #5"));
        }

        /// <summary>
        /// No whitespace, a dash side of only '#', and a character outside the set.
        /// </summary>
        [Theory]
        [InlineData("Apt#5")]
        [InlineData("#-5 Main")]
        [InlineData("1 Main St!")]
        public void ValidateAddressRejects(string address)
        {
            // "#-5 Main" contains whitespace, so its rejection rests on the lone '#' before the
            // dash.
            Assert.Null(_validator.ValidateAddress(address));
        }

        [Fact]
        public void ValidateAddress2AcceptsHashOnADashSide()
        {
            // Address2 takes "#5-B" even though it has no whitespace; a trailing dash, a bare "5"
            // and a '!' are rejected.
            Assert.Equal("#5-B", _validator.ValidateAddress2("#5-B"));
            Assert.Null(_validator.ValidateAddress2("Suite-"));
            Assert.Null(_validator.ValidateAddress2("5"));
            Assert.Null(_validator.ValidateAddress2("Suite 5!"));
        }

        [Fact]
        public void ValidateCityUpperCasesTheFirstCharacter()
        {
            // As with names, only the first character is upper-cased, so "st. louis" gives "St.
            // louis"; a single letter, a trailing dash and a digit are rejected.
            Assert.Equal("St. louis", _validator.ValidateCity("st. louis"));
            Assert.Equal("Wilkes-barre", _validator.ValidateCity("wilkes-barre"));
            Assert.Null(_validator.ValidateCity("a"));
            Assert.Null(_validator.ValidateCity("Wilkes-"));
            Assert.Null(_validator.ValidateCity("Boston1"));
        }

        [Fact]
        public void ValidateStateTakesTwoLetters()
        {
            // The whole two-letter code is upper-cased; ValidateCountry below is checked against
            // the same cases.
            Assert.Equal("NY", _validator.ValidateState("ny"));
            Assert.Null(_validator.ValidateState("N1"));
            Assert.Null(_validator.ValidateState("NYC"));
        }

        [Fact]
        public void ValidateCountryTakesTwoLetters()
        {
            Assert.Equal("US", _validator.ValidateCountry("us"));
            Assert.Null(_validator.ValidateCountry("U1"));
            Assert.Null(_validator.ValidateCountry("USA"));
        }

        [Theory]
        [InlineData("12345", true)]
        [InlineData("12345-6789", true)]
        [InlineData("123456789", true)]
        [InlineData("1234", false)]
        [InlineData("12345-678", false)]
        public void ValidateZipCodeTakesThreeShapes(string zipCode, bool valid)
        {
            // A valid code is returned unchanged, otherwise null: nine digits pass with or without
            // a dash, but "12345-678" has only three digits after its dash.
            Assert.Equal(valid ? zipCode : null, _validator.ValidateZipCode(zipCode));
        }

        [Fact]
        public void PhonePartsPassEmptyInputAndCheckDigits()
        {
            Assert.Equal("212", _validator.ValidatePhoneAreaCode("212"));
            // An empty part comes back as the empty string rather than null, so a blank area code
            // is not an error while a two-digit one is.
            Assert.Equal("", _validator.ValidatePhoneAreaCode(""));
            Assert.Null(_validator.ValidatePhoneAreaCode("21"));
            Assert.Equal("1234", _validator.ValidatePhoneSuffix("1234"));
            Assert.Null(_validator.ValidatePhoneSuffix("123"));
            Assert.Equal("12", _validator.ValidatePhoneExtension("12"));
            Assert.Null(_validator.ValidatePhoneExtension("1a"));
        }

        [Fact]
        public void IsPhoneNumberValidationRequiredOnceAnyPartIsFilled()
        {
            // Null and empty parts both count as unfilled; one filled part is enough to require
            // validation.
            Assert.False(_validator.IsPhoneNumberValidationRequired(null, "", null));
            Assert.True(_validator.IsPhoneNumberValidationRequired("212", null, null));
        }

        [Fact]
        public void ValidateEmailAddressLowerCasesTheDomain()
        {
            // Only the domain is lower-cased; the account part keeps "John.Doe".
            Assert.Equal("John.Doe@example.co.uk", _validator.ValidateEmailAddress("John.Doe@Example.CO.uk"));
        }

        /// <summary>
        /// No '@', a domain starting with its dot, a bad account character, a domain without a
        /// letter before its dot, and one letter after it.
        /// </summary>
        [Theory]
        [InlineData("john.example.com")]
        [InlineData("john@.example")]
        [InlineData("jo<hn@example.com")]
        [InlineData("john@12.com")]
        [InlineData("john@abc.d")]
        public void ValidateEmailAddressRejects(string emailAddress)
        {
            Assert.Null(_validator.ValidateEmailAddress(emailAddress));
        }

        [Fact]
        public void ValidatePasswordGivesAMessageForEachFailure()
        {
            string message;

            // Success gives true with a null message.
            Assert.True(_validator.ValidatePassword("Passw0rd", out message));
            Assert.Null(message);
            // "pass#w0rd" passes with no upper-case letter and with a '#', while "password1" below
            // fails the complexity check.
            Assert.True(_validator.ValidatePassword("pass#w0rd", out message));

            Assert.False(_validator.ValidatePassword("password1", out message));
            Assert.Equal("The password entered does not meet the complexity requirements.", message);
            // The space fails the password; its message is not checked here.
            Assert.False(_validator.ValidatePassword("Pass w0rd", out message));
            // "Passw0rd12345678" has sixteen characters, one over the fifteen named in the
            // message.
            Assert.False(_validator.ValidatePassword("Passw0rd12345678", out message));
            Assert.Equal("The length of the password cannot exceed 15 characters.", message);
        }

        [Fact]
        public void ValidateOrganizationNameUpperCasesTheFirstCharacter()
        {
            // '&', '.' and parentheses are accepted, and only the first character is upper-cased,
            // so "(ny)" stays lower-case; '=' is rejected.
            Assert.Equal("Acme & co. (ny)", _validator.ValidateOrganizationName("acme & co. (ny)"));
            Assert.Null(_validator.ValidateOrganizationName("acme=co"));
        }

        [Theory]
        [InlineData("12-3456789", true)]
        [InlineData("123-456789", false)]
        [InlineData("12-345678", false)]
        [InlineData("12-34-5678", false)]
        [InlineData("12-345678a", false)]
        public void ValidateFederalTaxIdNeedsOneDashAtIndexTwo(string taxId, bool valid)
        {
            // "12-3456789" is two digits, a dash at index 2 and seven digits; one digit short, a
            // second dash or a letter each give null.
            Assert.Equal(valid ? taxId : null, _validator.ValidateFederalTaxId(taxId));
        }

        [Fact]
        public void ValidateTitleUpperCasesTheFirstCharacter()
        {
            // '/', '<' and '>' are accepted and kept, while '~' is rejected.
            Assert.Equal("Vice president", _validator.ValidateTitle("vice president"));
            Assert.Equal("A/b <c>", _validator.ValidateTitle("a/b <c>"));
            Assert.Null(_validator.ValidateTitle("vp~"));
        }
    }
}
