/*
 * Example: hosts the ASP.NET runtime in-process and plays a web application's requests, sharing
 * one session and carrying the login cookie, through GatewayWebAuthentication's sign-in, restore,
 * checks and sign-out; then runs a few DataValidator checks and TemporaryKeyGenerator on the
 * command-line values.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Web.Security;
using System.Web.SessionState;
using TORROTO.CommonLibrary.Model;
using TORROTO.CommonLibrary.WebSecurity;

namespace TORROTO.CommonLibrary.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Any count other than seven prints the usage line and exits with 2 before any
            // application domain is created; the arguments are read by position in Run.
            if (args.Length != 7)
            {
                Console.WriteLine("usage: mono example/bin/TORROTO.CommonLibrary.Example.exe USERID RIGHT[,RIGHT...] NAME STATE EMAIL PASSWORD KEYDAYS");
                return 2;
            }

            // When BaseDirectory ends with a separator, as in ".../example/bin/", the first
            // GetDirectoryName only drops that separator to give ".../example/bin", and the second
            // gives ".../example", which becomes the site's physical root.
            var siteDirectory = Path.GetDirectoryName(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory));
            // Site derives from MarshalByRefObject, so the returned object is a proxy and Run
            // executes inside the new ASP.NET application domain, not in this one.
            var site = (Site)ApplicationHost.CreateApplicationHost(typeof(Site), "/", siteDirectory);
            // Failed steps that throw ApplicationException are printed inside Run, so reaching
            // this line returns 0 whether or not the steps succeeded.
            site.Run(args);
            return 0;
        }
    }

    /// <summary>
    /// Lives in the ASP.NET application domain, where FormsAuthentication works.
    /// </summary>
    public class Site : MarshalByRefObject
    {
        /// <summary>
        /// One collection serves every simulated request, so a user stored in one step is still
        /// there in the next, as in a single browser session.
        /// </summary>
        private readonly SessionStateItemCollection _session = new SessionStateItemCollection();
        /// <summary>
        /// Null until a response sets the forms cookie; it is then replayed on each later request.
        /// </summary>
        private HttpCookie _loginCookie;

        public void Run(string[] args)
        {
            // Rights are split on commas with no trimming, so "Admin,Filer" gives two rights and
            // "Admin, Filer" keeps a leading space on the second.
            var user = new GatewayUser { UserId = args[0], Rights = args[1].Split(',') };

            // No user is stored yet, so this first GetUser is expected to throw "Session Expired",
            // which Request prints instead of a user id.
            Request("GetUser", authentication => authentication.GetUser().UserId);
            Request("SetUser", authentication => { authentication.SetUser(user); return user.UserId + " signed in"; });
            Request("GetUser", authentication => authentication.GetUser().UserId + " with rights " + string.Join(", ", authentication.GetUser().Rights));
            Request("RestoreContextUser", authentication =>
            {
                authentication.RestoreContextUser();
                var principal = HttpContext.Current.User;
                // Only the rights the restored principal reports as roles are listed; with rights
                // "Admin,Filer" both appear once the cookie's ticket is read back.
                return principal.Identity.Name + " in roles " + string.Join(", ", user.Rights.Where(principal.IsInRole));
            });
            Request("AssertSessionExists", authentication => { authentication.AssertSessionExists(); return "session exists"; });
            // Clear empties the shared session and sends an expired forms cookie, so the
            // AssertSessionExists step after it prints "Session Expired".
            Request("Clear", authentication => { authentication.Clear(); return "signed out"; });
            Request("AssertSessionExists", authentication => { authentication.AssertSessionExists(); return "session exists"; });

            var validator = new DataValidator();
            string message;
            var keys = new TemporaryKeyGenerator();
            // A rejected value comes back as null, which the concatenation prints as nothing after
            // the label.
            Console.WriteLine("ValidateName: " + validator.ValidateName(args[2]));
            Console.WriteLine("ValidateState: " + validator.ValidateState(args[3]));
            Console.WriteLine("ValidateEmailAddress: " + validator.ValidateEmailAddress(args[4]));
            Console.WriteLine("ValidatePassword: " + validator.ValidatePassword(args[5], out message) + " " + message);
            // int.Parse throws on a non-numeric KEYDAYS, and nothing here catches it.
            Console.WriteLine("Temporary key: " + keys.GenerateTemporaryKey() + ", expires " + keys.GenerateKeyExpirationDate(int.Parse(args[6])));
        }

        /// <summary>
        /// Runs one step as a request with the shared session and the last login cookie, and
        /// keeps the login cookie that its response sets.
        /// </summary>
        private void Request(string step, Func<GatewayWebAuthentication, string> action)
        {
            // Each step gets a new context whose response body goes to TextWriter.Null; only its
            // cookies are kept.
            var context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));

            if (_loginCookie != null)
            {
                context.Request.Cookies.Add(_loginCookie);
            }

            // The same _session items are wrapped in a new container each step, with a 20-minute
            // timeout, in-process mode and writable state.
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("example", _session, new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            // The steps reach the request through HttpContext.Current, as the RestoreContextUser
            // step does, so it must be set before the action runs.
            HttpContext.Current = context;

            try
            {
                Console.WriteLine(step + ": " + action(new GatewayWebAuthentication()));
            }
            catch (ApplicationException e)
            {
                // Only ApplicationException, such as "Session Expired", is reported per step; any
                // other exception ends the whole run.
                Console.WriteLine(step + ": " + e.Message);
            }

            // A step whose response sets no forms cookie keeps the earlier one; the expired cookie
            // from Clear replaces it.
            if (context.Response.Cookies.AllKeys.Contains(FormsAuthentication.FormsCookieName))
            {
                _loginCookie = context.Response.Cookies[FormsAuthentication.FormsCookieName];
            }
        }
    }
}
