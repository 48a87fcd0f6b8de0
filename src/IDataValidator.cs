/*
 * Contract for the DataValidator checks: string methods return a tidied value or null, and the
 * password check reports its message through an out parameter. The suffix, second-address,
 * country, tax id and title checks are outside it.
 */
namespace TORROTO.CommonLibrary
{
    public interface IDataValidator
    {
        string ValidateName(string firstName);
        string ValidateMiddleInitial(string middleInitial);
        string ValidateAddress(string address);
        string ValidateCity(string city);
        string ValidateState(string state);
        string ValidatePhoneAreaCode(string phoneAreaCode);
        string ValidatePhoneSuffix(string phoneSuffix);
        string ValidatePhoneExtension(string phoneExtension);
        string ValidateOrganizationName(string organizationName);
        string ValidateZipCode(string zipCode);
        string ValidateEmailAddress(string emailAddress);
        bool IsPhoneNumberValidationRequired(string areacode, string prefix, string suffix);
        bool ValidatePassword(string password, out string message);
    }
}
