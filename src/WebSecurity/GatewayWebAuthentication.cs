/*
 * Keeps the signed-in GatewayUser in session and issues a Forms Authentication cookie whose
 * encrypted ticket carries the user id and the rights joined with '|'. SetUser writes both; on
 * later requests RestoreContextUser decrypts the cookie to rebuild the request principal unless
 * the ticket has expired, while GetUser and AssertSessionExists throw when the session holds no
 * user. Session writes, cookie access, ticket encryption, sign-out, timeout and clock go through
 * delegates set in the constructor, so tests can substitute them.
 */
using System;
using System.Security.Principal;
using System.Web;
using System.Web.Security;
using TORROTO.CommonLibrary.Model;

namespace TORROTO.CommonLibrary.WebSecurity
{
    public class GatewayWebAuthentication : IGatewayWebAuthentication
    {
        private readonly Func<FormsAuthenticationTicket, string> Encrypt;
        private readonly Func<string, FormsAuthenticationTicket> Decrypt;
        private readonly Action<string, object> SetSessionValue;
        private readonly Func<string, HttpCookie> GetCookie;
        private readonly Func<int> GetSessionTimeout;
        private readonly Action<IPrincipal> SetContextUser;
        private readonly Action<HttpCookie> AddCookie;
        private readonly Action ClearCurrentSession;
        private readonly Action SignOut;
        private readonly ISystemClock _clock;
        private const string SessionExpiredMessage = "Session Expired";

        public GatewayWebAuthentication(Action<string, object> setSessionValue, Action<HttpCookie> addCookie, Func<FormsAuthenticationTicket, string> encrypt, ISystemClock clock, Action<IPrincipal> setContextUser, Func<string, HttpCookie> getCookie, Func<string, FormsAuthenticationTicket> decrypt, Action clearCurrentSession, Action signOut, Func<int> getSessionTimeout)
        {
            ClearCurrentSession = clearCurrentSession;
            SetSessionValue = setSessionValue;
            SetContextUser = setContextUser;
            GetSessionTimeout = getSessionTimeout;
            GetCookie = getCookie;
            AddCookie = addCookie;
            SignOut = signOut;
            Decrypt = decrypt;
            Encrypt = encrypt;
            _clock = clock;
        }

        /// <summary>
        /// Wires the delegates to HttpContext.Current, FormsAuthentication and the system clock for
        /// a live ASP.NET request.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public GatewayWebAuthentication()
            : this(SetContextSessionValue, AddCookieToResponse, FormsAuthentication.Encrypt, new SystemClock(), SetUserOnCurrentContext, GetCookieFromRequest, FormsAuthentication.Decrypt, ClearCurrentHttpSession, FormsAuthentication.SignOut, GetSessionTimeoutFromContext)
        {
        }

        /// <summary>
        /// Empties session values, then FormsAuthentication sign-out drops the login cookie.
        /// </summary>
        public void Clear()
        {
            ClearCurrentSession();
            SignOut();
        }

        /// <summary>
        /// Stores the whole user and its two ids under separate session keys, then appends the
        /// login cookie.
        /// </summary>
        public void SetUser(GatewayUser user)
        {         
            SetSessionValue("gatewayuser", user);
            SetSessionValue("userid", user.UserId);
            SetSessionValue("usermsrbid", user.TorrotoId);
            AddCookie(CreateAuthenticationCookie(user));
        }

        /// <summary>
        /// The cookie expires after the session timeout in minutes from the clock, while the ticket
        /// inside runs 30 days; a 20-minute timeout gives a cookie expiring 20 minutes from now.
        /// </summary>
        private HttpCookie CreateAuthenticationCookie(GatewayUser user)
        {
            return new HttpCookie(FormsAuthentication.FormsCookieName, GetEncryptedAuthenticationTicket(user.UserId, user.Rights))
            {
                HttpOnly = true,
                Expires = _clock.Now.AddMinutes(GetSessionTimeout())
            };
        }

        private static int GetSessionTimeoutFromContext()
        {
            return HttpContext.Current.Session.Timeout;
        }

        /// <summary>
        /// Builds a version-1, non-persistent ticket: rights {"Admin","Filer"} become user data
        /// "Admin|Filer".
        /// </summary>
        private string GetEncryptedAuthenticationTicket(string username, string[] roles)
        {
            return Encrypt(new FormsAuthenticationTicket(
                            1, username, _clock.Now, _clock.Now.AddDays(30), false, string.Join("|", roles)));
        }

        /// <summary>
        /// Reads the session directly through HttpContext.Current and throws ApplicationException
        /// "Session Expired" when no user is stored.
        /// </summary>
        public GatewayUser GetUser()
        {
            var user = (GatewayUser)HttpContext.Current.Session["gatewayuser"];

            if (user == null) { throw new ApplicationException(SessionExpiredMessage); }

            return user;
        }

        public void AssertSessionExists()
        {
            var user = (GatewayUser)HttpContext.Current.Session["gatewayuser"];

            if (user == null) { throw new ApplicationException(SessionExpiredMessage); }
        }

        /// <summary>
        /// Leaves the principal unchanged without a cookie or when its ticket has expired by the
        /// clock; otherwise "Admin|Filer" splits into two roles, and empty rights give one
        /// empty-string role.
        /// </summary>
        public void RestoreContextUser()
        {
            var authCookie = GetCookie(FormsAuthentication.FormsCookieName);
            if (authCookie == null) { return; }

            var ticket = Decrypt(authCookie.Value);
            if (ticket.Expiration < _clock.Now) { return; }

            SetContextUser(new GenericPrincipal(new GenericIdentity(ticket.Name), ticket.UserData.Split('|')));
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        private static void SetContextSessionValue(string key, object value)
        {
            HttpContext.Current.Session[key] = value;
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        private static void AddCookieToResponse(HttpCookie cookie)
        {
            HttpContext.Current.Response.AppendCookie(cookie);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        private static void SetUserOnCurrentContext(IPrincipal user)
        {
            HttpContext.Current.User = user;
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        private static HttpCookie GetCookieFromRequest(string name)
        {
            return HttpContext.Current.Request.Cookies[name];
        }

        private static void ClearCurrentHttpSession()
        {
            HttpContext.Current.Session.Clear();
        }
    }
}
