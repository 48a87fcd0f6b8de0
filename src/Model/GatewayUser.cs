/*
 * Holds the signed-in user's identity, roles, contacts and flags; GatewayWebAuthentication stores
 * it in session and puts UserId and Rights into the login ticket.
 */
namespace TORROTO.CommonLibrary.Model
{
    public class GatewayUser
    {
        public GatewayUser()
        {
            // Starting empty gives a user without rights an empty role list in the ticket.
            Rights = new string[] { };
        }

        public OrganizationDTO Organization { get; set; }
        public string UserId { get; set; }
        public string TorrotoId { get; set; }
        public string[] Rights { get; set; }
        public string Email { get; set; }
        public string ExaminerName { get; set; }
        public string RegionalOffice { get; set; }
        public bool IsStaff { get; set; }
        public bool IsRegulator { get; set; }
        public bool IsDealer { get; set; }
        public bool CanAccessApplication { get; set; }
        public string PhoneNumber { get; set; }
        public string OrganizationName { get; set; }        
    }
}
