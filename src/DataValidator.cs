/*
 * Checks single form fields and returns either a tidied copy of the value or null when it is
 * rejected; only ValidatePassword and IsPhoneNumberValidationRequired return bool. Many checks
 * upper-case each input character with Char.ToUpper before looking it up in the character-set
 * constants, so lowercase input passes sets that list only capitals. Several checks split a value
 * at its first dash, comma or dot and require each side to hold an allowed character. Tidying is
 * limited to upper-casing a first character or a whole code, or lower-casing an e-mail domain.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace TORROTO.CommonLibrary
{
    public class DataValidator : IDataValidator
    {
        /// <summary>
        /// Capitals only; lookups compare upper-cased input characters, so lowercase letters match
        /// too.
        /// </summary>
        private const string VALID_ALPHA = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private const string VALID_SEPARATOR_WITH_ALPHA = VALID_ALPHA + " ";
        /// <summary>
        /// Suffix characters; it includes '-' and ',' themselves, which are also the separators a
        /// suffix is split at.
        /// </summary>
        private const string VALID_CHARACTERS_MEMBER_NAME = VALID_ALPHA + "1234567890-,./'#";
        private const string VALID_USER_NAME = VALID_ALPHA + "!#$%^&*. _+={}’/?1234567890-";
        private const string VALID_CHARACTERS_DOMAIN = "abcdefghijklmnopqrstuvwxyz" + VALID_ALPHA + ".-1234567890";
        /// <summary>
        /// The address checks also allow apostrophe, dash, '#' and whitespace outside this set.
        /// </summary>
        private const string VALID_CHARACTERS_FOR_ADDRESS_NUMBERS = VALID_ALPHA + "1234567890.,";
        private const string VALID_CHARACTERS_CITY = VALID_ALPHA + "- .,";
        private const string VALID_CHARACTERS_TAX_ID = "1234567890-";
        private const string VALID_CHARACTERS_OFFICER_ENTITY_NAME = " ABCDEFGHIJKLMNOPQRSTUVWXYZ@$%!#%&*()._+|/;,1234567890'-~";
        /// <summary>
        /// Title set: adds ^ = { } [ ] \ : &lt; &gt; ? and the double quote to the organisation
        /// set, but lacks '~'.
        /// </summary>
        private const string VALID_CHARACTERS_TITLE = " ABCDEFGHIJKLMNOPQRSTUVWXYZ!@#$%^&*()._+={}[]|\\/;:<>,?1234567890'-\"";

        /// <summary>
        /// Accepts at most 25 letters, spaces, apostrophes and dashes, starting with a letter or
        /// space and holding two or more letters. It returns the name with the first character
        /// upper-cased: "jo-ann" comes back as "Jo-ann", and "j" fails the two-letter rule.
        /// </summary>
        public string ValidateName(string firstName)
        {
            if (String.IsNullOrEmpty(firstName) || firstName.Length > 25)
            {
                return null;
            }

            if (!VALID_SEPARATOR_WITH_ALPHA.Any(a => a == Char.ToUpper(firstName[0])))
            {
                return null;
            }

            if (firstName.Count(Char.IsLetter) < 2)
            {
                return null;
            }

            if (!firstName.All(f => VALID_SEPARATOR_WITH_ALPHA.Contains(Char.ToUpper(f)) || f == '\'' || f == '-'))
            {
                return null;
            }

            // Only the first dash is split on, and each side needs a letter or space, so "jo-" is
            // rejected because nothing follows the dash.
            var dashIndex = firstName.IndexOf('-');

            if (dashIndex > 0)
            {
                var beforeDash = firstName.Substring(0, dashIndex);
                var afterDash = firstName.Substring(dashIndex + 1);

                if (!VALID_SEPARATOR_WITH_ALPHA.Any(a => beforeDash.Any(n => a == Char.ToUpper(n))))
                {
                    return null;
                }

                if (!VALID_SEPARATOR_WITH_ALPHA.Any(a => afterDash.Any(n => a == Char.ToUpper(n))))
                {
                    return null;
                }
            }

            return Char.ToUpper(firstName[0]) + firstName.Substring(1);
        }

        /// <summary>
        /// Accepts exactly one character that Char.IsLetter reports as a letter and returns it
        /// upper-cased; any other input gives null.
        /// </summary>
        public string ValidateMiddleInitial(string middleInitial)
        {
            if (middleInitial == null || middleInitial.Length != 1)
            {
                return null;
            }

            return (Char.IsLetter(middleInitial[0])) ? middleInitial.ToUpper() : null;
        }

        /// <summary>
        /// Accepts 1–10 member-name characters and returns them unchanged. The first dash and the
        /// first comma are each run through ValidateSeparatorRule, so "Jr." passes while "Jr,"
        /// fails because nothing follows the comma.
        /// </summary>
        public string ValidateNameSuffix(string nameSuffix)
        {
            if (String.IsNullOrEmpty(nameSuffix))
            {
                return null;
            }

            if (nameSuffix.Length < 1 || nameSuffix.Length > 10)
            {
                return null;
            }

            var result = ValidateSeparatorRule(nameSuffix, nameSuffix.IndexOf('-'), VALID_CHARACTERS_MEMBER_NAME);

            if (String.IsNullOrEmpty(result))
            {
                return null;
            }

            result = ValidateSeparatorRule(nameSuffix, nameSuffix.IndexOf(','), VALID_CHARACTERS_MEMBER_NAME);

            if (String.IsNullOrEmpty(result))
            {
                return null;
            }

            if (!nameSuffix.All(f => VALID_CHARACTERS_MEMBER_NAME.Contains(Char.ToUpper(f))))
            {
                return null;
            }

            return nameSuffix;
        }

        /// <summary>
        /// Returns the input when separatorIndex is -1. Otherwise the text on both sides must
        /// contain a character from validCharacters, else it returns null, so a separator at index
        /// 0 always fails.
        /// </summary>
        private string ValidateSeparatorRule(string inputValue, int separatorIndex, string validCharacters)
        {
            if (separatorIndex > -1)
            {
                var beforeSeparator = inputValue.Substring(0, separatorIndex);
                var afterSeparator = inputValue.Substring(separatorIndex + 1);

                if (!validCharacters.Any(a => beforeSeparator.Any(n => a == Char.ToUpper(n))))
                {
                    return null;
                }

                if (!validCharacters.Any(a => afterSeparator.Any(n => a == Char.ToUpper(n))))
                {
                    return null;
                }
            }
            return inputValue;
        }


        /// <summary>
        /// Needs two or more characters including whitespace and returns the address unchanged.
        /// "12-14 Main St." splits into "12" and "14 Main St.", both filled, and passes; "Apt#5"
        /// fails for lack of whitespace.
        /// </summary>
        public string ValidateAddress(string address)
        {
            if (String.IsNullOrEmpty(address))
            {
                return null;
            }

            if (address.Length < 2 || !address.Any(Char.IsWhiteSpace))
            {
                return null;
            }

            var dashIndex = address.IndexOf('-');

            if (dashIndex > 0)
            {
                var beforeDash = address.Substring(0, dashIndex);
                var afterDash = address.Substring(dashIndex + 1);

                if (!VALID_CHARACTERS_FOR_ADDRESS_NUMBERS.Any(a => beforeDash.Any(n => a == Char.ToUpper(n))))
                {
                    return null;
                }

                if (!VALID_CHARACTERS_FOR_ADDRESS_NUMBERS.Any(a => afterDash.Any(n => a == Char.ToUpper(n))))
                {
                    return null;
                }
            }

            // A dash side made only of '#' or apostrophes does not count as filled above, although
            // these characters are allowed here.
            if (!address.All(f => VALID_CHARACTERS_FOR_ADDRESS_NUMBERS.Contains(Char.ToUpper(f)) || f == '\'' || f == '-' || f == '#' || Char.IsWhiteSpace(f)))
            {
                return null;
            }

            return address;
        }

        /// <summary>
        /// Same as ValidateAddress without the whitespace rule, and '#' fills a dash side: "#5-B"
        /// passes, while "Suite-" fails.
        /// </summary>
        public string ValidateAddress2(string address)
        {
            if (String.IsNullOrEmpty(address))
            {
                return null;
            }

            if (address.Length < 2)
            {
                return null;
            }

            var dashIndex = address.IndexOf('-');

            if (dashIndex > 0)
            {
                var beforeDash = address.Substring(0, dashIndex);
                var afterDash = address.Substring(dashIndex + 1);

                if (!(VALID_CHARACTERS_FOR_ADDRESS_NUMBERS + "#").Any(a => beforeDash.Any(n => a == Char.ToUpper(n))))
                {
                    return null;
                }

                if (!(VALID_CHARACTERS_FOR_ADDRESS_NUMBERS + "#").Any(a => afterDash.Any(n => a == Char.ToUpper(n))))
                {
                    return null;
                }
            }

            if (!address.All(f => (VALID_CHARACTERS_FOR_ADDRESS_NUMBERS + "#").Contains(Char.ToUpper(f)) || f == '\'' || f == '-' || f == '#' || Char.IsWhiteSpace(f)))
            {
                return null;
            }

            return address;
        }

        /// <summary>
        /// Accepts letters, spaces, dashes, dots and commas, with a minimum of two characters, and
        /// upper-cases the first character, so "st. louis" becomes "St. louis".
        /// </summary>
        public string ValidateCity(string city)
        {
            if (String.IsNullOrEmpty(city))
            {
                return null;
            }

            if (city.Length < 2)
            {
                return null;
            }

            var dashIndex = city.IndexOf('-');

            if (dashIndex > 0)
            {
                var beforeDash = city.Substring(0, dashIndex);
                var afterDash = city.Substring(dashIndex + 1);

                if (!VALID_CHARACTERS_CITY.Any(a => beforeDash.Any(n => a == Char.ToUpper(n))))
                {
                    return null;
                }

                if (!VALID_CHARACTERS_CITY.Any(a => afterDash.Any(n => a == Char.ToUpper(n))))
                {
                    return null;
                }
            }

            if (!city.All(f => VALID_CHARACTERS_CITY.Contains(Char.ToUpper(f))))
            {
                return null;
            }

            return Char.ToUpper(city[0]) + city.Substring(1);
        }


        /// <summary>
        /// Exactly two letters A–Z in either case, returned upper-cased: "ny" gives "NY", while
        /// "N1" gives null.
        /// </summary>
        public string ValidateState(string state)
        {
            if (String.IsNullOrEmpty(state))
            {
                return null;
            }

            if (state.Length < 2 || state.Length > 2)
            {
                return null;
            }

            if (!state.All(f => VALID_ALPHA.Contains(Char.ToUpper(f))))
            {
                return null;
            }

            return state.ToUpper();
        }

        /// <summary>
        /// Same two-letter rule as ValidateState.
        /// </summary>
        public string ValidateCountry(string country)
        {
            if (String.IsNullOrEmpty(country))
            {
                return null;
            }

            if (country.Length < 2 || country.Length > 2)
            {
                return null;
            }

            if (!country.All(f => VALID_ALPHA.Contains(Char.ToUpper(f))))
            {
                return null;
            }

            return country.ToUpper();
        }

        /// <summary>
        /// Null or empty input is returned as is, so null can mean a null input or a rejected one;
        /// anything else must be exactly three digits.
        /// </summary>
        public string ValidatePhoneAreaCode(string phoneAreaCode)
        {
            var regex = new Regex(@"^\d{3}$");

            if (!String.IsNullOrEmpty(phoneAreaCode) && !regex.IsMatch(phoneAreaCode))
            {
                return null;
            }

            return phoneAreaCode;
        }

        /// <summary>
        /// Same pass-through for empty input; otherwise it must be exactly four digits.
        /// </summary>
        public string ValidatePhoneSuffix(string phoneSuffix)
        {
            var regex = new Regex(@"^\d{4}$");

            if (!String.IsNullOrEmpty(phoneSuffix) && !regex.IsMatch(phoneSuffix))
            {
                return null;
            }

            return phoneSuffix;
        }

        /// <summary>
        /// Any run of digits passes; a value containing any other character gives null.
        /// </summary>
        public string ValidatePhoneExtension(string phoneExtension)
        {
            var regex = new Regex(@"^\d*$");

            if (!String.IsNullOrEmpty(phoneExtension) && !regex.IsMatch(phoneExtension))
            {
                return null;
            }

            return phoneExtension;
        }

        /// <summary>
        /// Non-empty names built only from the organisation set pass, with the first character
        /// upper-cased.
        /// </summary>
        public string ValidateOrganizationName(string organizationName)
        {
            if (String.IsNullOrEmpty(organizationName))
            {
                return null;
            }

            if (!organizationName.All(f => VALID_CHARACTERS_OFFICER_ENTITY_NAME.Contains(Char.ToUpper(f))))
            {
                return null;
            }

            return Char.ToUpper(organizationName[0]) + organizationName.Substring(1);
        }

        /// <summary>
        /// Only "12345", "12345-6789" and "123456789" shapes pass; the value is returned as typed.
        /// </summary>
        public string ValidateZipCode(string zipCode)
        {
            if (String.IsNullOrEmpty(zipCode))
            {
                return null;
            }

            const string validatePattern = @"^\d{5}$|^\d{5}-\d{4}$|^\d{9}$";

            if (!Regex.IsMatch(zipCode, validatePattern))
            {
                return null;
            }

            return zipCode;
        }

        public string ValidateEmailAddress(string emailAddress)
        {
            if (String.IsNullOrEmpty(emailAddress) || !emailAddress.Contains("@") || !emailAddress.Contains("."))
            {
                return null;
            }

            var index = emailAddress.IndexOf("@");
            var accountName = emailAddress.Substring(0, emailAddress.IndexOf("@"));
            var domain = emailAddress.Substring(index + 1, emailAddress.Length - (index + 1));
            var dotIndex = domain.IndexOf('.');

            if (accountName.Length < 1 || domain.Length < 4 || !domain.Contains(".") || dotIndex < 1 || !(accountName.All(f => VALID_USER_NAME.Contains(Char.ToUpper(f))) && domain.All(f => VALID_CHARACTERS_DOMAIN.Contains(Char.ToUpper(f)))))
            {
                return null;
            }

            var beforeDot = domain.Substring(0, dotIndex);
            var afterDot = domain.Substring(dotIndex + 1);

            if (!VALID_ALPHA.Any(a => beforeDot.Any(n => a == Char.ToUpper(n))))
            {
                return null;
            }

            if (!VALID_ALPHA.Any(a => afterDot.Any(n => a == Char.ToUpper(n))) || afterDot.Length < 2)
            {
                return null;
            }

            return accountName + "@" + domain.ToLower();
        }

        /// <summary>
        /// Returns false only when all three parts are null or empty; with any part filled, the
        /// final expression evaluates to true.
        /// </summary>
        public bool IsPhoneNumberValidationRequired(string areacode, string prefix, string suffix)
        {
            if (String.IsNullOrEmpty(areacode) && String.IsNullOrEmpty(prefix) && String.IsNullOrEmpty(suffix))
            {
                return false;
            }

            return (String.IsNullOrEmpty(areacode) || String.IsNullOrEmpty(prefix) || String.IsNullOrEmpty(suffix)) || true;
        }

        /// <summary>
        /// Rejects more than 15 characters first, then needs 8 or more printable ASCII characters
        /// without spaces, covering three of digit, capital, lowercase and symbol; message stays
        /// null on success. "Passw0rd" passes, while "password1" has two classes and gets the
        /// complexity message.
        /// </summary>
        public bool ValidatePassword(string password, out string message)
        {
            const string patternToValidatePassword = @"(?=^[!-~]{8,}$)(?=^.*[^\s].*$)((?=.*\d)(?=.*[A-Z])(?=.*[a-z])|(?=.*\d)(?=.*[^A-Za-z0-9])(?=.*[a-z])|(?=.*[^A-Za-z0-9])(?=.*[A-Z])(?=.*[a-z])|(?=.*\d)(?=.*[A-Z])(?=.*[^A-Za-z0-9])).*$";
            message = null;

            if (password.Length > 15)
            {
                message = "The length of the password cannot exceed 15 characters.";
                return false;
            }

            var valid = Regex.IsMatch(password, patternToValidatePassword);

            if (!valid)
            {
                message = "The password entered does not meet the complexity requirements.";
            }

            return valid;
        }

        /// <summary>
        /// Needs ten or more digits-and-dash characters with exactly one dash at index 2, so
        /// "12-3456789" passes while "123-456789" gives null.
        /// </summary>
        public string ValidateFederalTaxId(string taxId)
        {
            if (String.IsNullOrEmpty(taxId))
            {
                return null;
            }

            if (taxId.Length < 10)
            {
                return null;
            }

            var hyphenIndex = taxId.IndexOf("-");

            if (hyphenIndex != 2 || taxId.Count(t => t == '-') > 1)
            {
                return null;
            }

            if (!taxId.All(f => VALID_CHARACTERS_TAX_ID.Contains(f)))
            {
                return null;
            }

            return taxId;
        }

        /// <summary>
        /// Non-empty titles from the title set pass with the first character upper-cased: "vice
        /// president" becomes "Vice president".
        /// </summary>
        public string ValidateTitle(string title)
        {
            if (String.IsNullOrEmpty(title))
            {
                return null;
            }

            if (!title.All(f => VALID_CHARACTERS_TITLE.Contains(Char.ToUpper(f))))
            {
                return null;
            }

            return Char.ToUpper(title[0]) + title.Substring(1);
        }
    }
}
