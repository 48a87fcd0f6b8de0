/*
 * Contract for storing, restoring, reading and clearing the signed-in GatewayUser.
 */
using TORROTO.CommonLibrary.Model;

namespace TORROTO.CommonLibrary.WebSecurity
{
    public interface IGatewayWebAuthentication
    {
        void SetUser(GatewayUser user);
        void RestoreContextUser();
        GatewayUser GetUser();
        void Clear();
        void AssertSessionExists();
    }
}
