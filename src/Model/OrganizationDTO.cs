/*
 * Carries an organisation's identifiers, address, phone parts and audit fields as plain settable
 * properties, and is reached through GatewayUser.Organization. Address and phone are kept as
 * separate strings, split the same way as DataValidator checks them, and the nullable dates stay
 * null when absent.
 */
using System;

namespace TORROTO.CommonLibrary.Model
{
    public class OrganizationDTO
    {
        public string OrganizationRole { get; set; }
        public string MSRBID { get; set; }
        public string OrganizationName { get; set; }
        public string CRDNumber { get; set; }
        public string SECNumber { get; set; }
        public DateTime? WithdrawlDate { get; set; }
        public string City { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string PhoneAreaCode { get; set; }
        public string PhonePrefix { get; set; }
        public string PhoneSuffix { get; set; }
        public string PhoneExtension { get; set; }
        public string ActiveFlag { get; set; }
        public string UpdateUser { get; set; }
        public DateTime? UpdateDate { get; set; }
    }
}
