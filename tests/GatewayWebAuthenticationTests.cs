/*
 * Tests for GatewayWebAuthentication: each public method through the parameterless constructor on
 * a live HttpContext with an in-process session, then the ticket, cookie and principal rules
 * through the delegate constructor with a fixed clock.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using TORROTO.CommonLibrary.Model;
using TORROTO.CommonLibrary.WebSecurity;
using Xunit;

namespace TORROTO.CommonLibrary.Tests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test has its own _session; StartRequest
    /// wraps that same collection in every request it builds, so values written in one request are
    /// seen in the next.
    /// </summary>
    public class GatewayWebAuthenticationTests
    {
        private readonly SessionStateItemCollection _session = new SessionStateItemCollection();

        static GatewayWebAuthenticationTests()
        {
            // Under Mono, FormsAuthentication reads its settings only in an ASP.NET application
            // domain; this hosting data makes the test domain one.
            var domain = AppDomain.CurrentDomain;
            domain.SetData(".appPath", domain.BaseDirectory);
            domain.SetData(".appVPath", "/");
            domain.SetData(".hostingVirtualPath", "/");
            // The install directory is the folder of the assembly that defines object.
            domain.SetData(".hostingInstallDir", Path.GetDirectoryName(typeof(object).Assembly.Location));
        }

        [Fact]
        public void SetUserStoresTheUserAndAppendsTheLoginCookie()
        {
            var context = StartRequest(null);
            var user = NewUser();

            new GatewayWebAuthentication().SetUser(user);

            // SetUser writes three session keys: the user object itself, its UserId and its
            // TorrotoId.
            Assert.Same(user, _session["gatewayuser"]);
            Assert.Equal("jdoe", _session["userid"]);
            Assert.Equal("T-100", _session["usermsrbid"]);
            var cookie = context.Response.Cookies[FormsAuthentication.FormsCookieName];
            Assert.True(cookie.HttpOnly);
            // The window allows for the time the test takes, with the cookie expiring 20 minutes
            // after SetUser, the same timeout StartRequest gives the session.
            Assert.InRange(cookie.Expires, DateTime.Now.AddMinutes(19), DateTime.Now.AddMinutes(20));
            var ticket = FormsAuthentication.Decrypt(cookie.Value);
            Assert.Equal("jdoe", ticket.Name);
            // The rights array is joined with '|', so { "Admin", "Filer" } becomes "Admin|Filer".
            Assert.Equal("Admin|Filer", ticket.UserData);
        }

        [Fact]
        public void RestoreContextUserRebuildsThePrincipalFromTheCookie()
        {
            var login = StartRequest(null);
            new GatewayWebAuthentication().SetUser(NewUser());
            // The second request carries the first response's cookie, as a browser would on its
            // next request.
            var context = StartRequest(login.Response.Cookies[FormsAuthentication.FormsCookieName]);

            new GatewayWebAuthentication().RestoreContextUser();

            Assert.Equal("jdoe", context.User.Identity.Name);
            Assert.True(context.User.IsInRole("Admin"));
            Assert.True(context.User.IsInRole("Filer"));
            // The user data is split back into separate roles, so the joined string is not a role
            // itself.
            Assert.False(context.User.IsInRole("Admin|Filer"));
        }

        [Fact]
        public void GetUserAndAssertSessionExistsNeedAStoredUser()
        {
            StartRequest(null);
            var authentication = new GatewayWebAuthentication();

            // With an empty session, both methods throw ApplicationException with the message
            // "Session Expired".
            Assert.Equal("Session Expired", Assert.Throws<ApplicationException>(() => authentication.GetUser()).Message);
            Assert.Equal("Session Expired", Assert.Throws<ApplicationException>(() => authentication.AssertSessionExists()).Message);

            var user = NewUser();
            authentication.SetUser(user);
            // This request carries no cookie, so the user is found through the shared session
            // alone.
            StartRequest(null);

            // The stored instance itself is returned.
            Assert.Same(user, authentication.GetUser());
            authentication.AssertSessionExists();
        }

        [Fact]
        public void ClearEmptiesTheSessionAndExpiresTheLoginCookie()
        {
            StartRequest(null);
            var authentication = new GatewayWebAuthentication();
            authentication.SetUser(NewUser());
            var context = StartRequest(null);

            authentication.Clear();

            // Clear removes every session item, including the three that SetUser wrote.
            Assert.Equal(0, _session.Count);
            Assert.Contains(FormsAuthentication.FormsCookieName, context.Response.Cookies.AllKeys);
            // The forms cookie is sent again with an expiry in the past.
            Assert.True(context.Response.Cookies[FormsAuthentication.FormsCookieName].Expires < DateTime.Now);
            Assert.Throws<ApplicationException>(() => authentication.AssertSessionExists());
        }

        [Fact]
        public void TicketAndCookieTimesComeFromTheClockAndTimeout()
        {
            var now = new DateTime(2026, 1, 2, 3, 4, 5);
            FormsAuthenticationTicket ticket = null;
            HttpCookie cookie = null;
            // The delegates stand in for, in order: writing a session value, adding the response
            // cookie, turning a ticket into the cookie value, the clock, setting the principal,
            // reading a request cookie by name, reading a ticket from a cookie value, two actions
            // with no arguments, and the timeout in minutes.
            var authentication = new GatewayWebAuthentication((key, value) => { }, c => cookie = c, t => { ticket = t; return "sealed"; }, new FixedClock(now), p => { }, n => null, v => null, () => { }, () => { }, () => 45);

            authentication.SetUser(NewUser());

            Assert.Equal("sealed", cookie.Value);
            // The cookie expires at the clock's Now plus the 45-minute timeout, while the ticket
            // runs a fixed 30 days from its issue date whatever the timeout.
            Assert.Equal(now.AddMinutes(45), cookie.Expires);
            Assert.Equal(1, ticket.Version);
            Assert.Equal(now, ticket.IssueDate);
            Assert.Equal(now.AddDays(30), ticket.Expiration);
            Assert.False(ticket.IsPersistent);
        }

        [Fact]
        public void RestoreContextUserLeavesThePrincipalWithoutACookie()
        {
            var principalSet = false;
            // The cookie lookup returns null and the ticket reader throws, so this test passes
            // only if restoring stops at the missing cookie without reading a ticket.
            var authentication = new GatewayWebAuthentication((key, value) => { }, c => { }, t => null, new SystemClock(), p => principalSet = true, n => null, v => { throw new InvalidOperationException(); }, () => { }, () => { }, () => 20);

            authentication.RestoreContextUser();

            Assert.False(principalSet);
        }

        [Fact]
        public void RestoreContextUserLeavesThePrincipalWhenTheTicketHasExpired()
        {
            var now = new DateTime(2026, 12, 24, 9, 0, 0);
            var principalSet = false;
            // The ticket expired one day before the fixed clock's Now, so restoring must compare
            // against that clock and leave the principal untouched.
            var stale = new FormsAuthenticationTicket(1, "jdoe", now.AddDays(-31), now.AddDays(-1), false, "Admin|Filer");
            var authentication = new GatewayWebAuthentication((key, value) => { }, c => { }, t => null, new FixedClock(now), p => principalSet = true, n => new HttpCookie(n, "sealed"), v => stale, () => { }, () => { }, () => 20);

            authentication.RestoreContextUser();

            Assert.False(principalSet);
        }

        [Fact]
        public void EmptyRightsGiveOneEmptyRole()
        {
            FormsAuthenticationTicket ticket = null;
            IPrincipal principal = null;
            // The ticket captured when writing the cookie is the one handed back when reading it,
            // so the full round trip runs without real encryption.
            var authentication = new GatewayWebAuthentication((key, value) => { }, c => { }, t => { ticket = t; return "sealed"; }, new SystemClock(), p => principal = p, n => new HttpCookie(n, "sealed"), v => ticket, () => { }, () => { }, () => 20);

            // No rights are assigned, and the restored principal ends up with one role that is the
            // empty string.
            authentication.SetUser(new GatewayUser { UserId = "guest" });
            authentication.RestoreContextUser();

            Assert.Equal("guest", principal.Identity.Name);
            Assert.True(principal.IsInRole(""));
        }

        private HttpContext StartRequest(HttpCookie loginCookie)
        {
            var context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));

            if (loginCookie != null)
            {
                context.Request.Cookies.Add(loginCookie);
            }

            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", _session, new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            // The code under test reaches this request through HttpContext.Current, so each new
            // request replaces the previous one there.
            HttpContext.Current = context;
            return context;
        }

        private static GatewayUser NewUser()
        {
            // Two rights, so the '|' join and the split back into roles are both exercised.
            return new GatewayUser { UserId = "jdoe", TorrotoId = "T-100", Rights = new[] { "Admin", "Filer" } };
        }

        /// <summary>
        /// Now always returns the same instant and Today returns its date part, so ticket and
        /// cookie times can be compared exactly.
        /// </summary>
        private class FixedClock : ISystemClock
        {
            private readonly DateTime _now;

            public FixedClock(DateTime now)
            {
                _now = now;
            }

            public DateTime Now
            {
                get { return _now; }
            }

            public DateTime Today
            {
                get { return _now.Date; }
            }
        }
    }
}
