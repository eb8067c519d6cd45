/*
 * Builds the signed-in member for pages from the request identity, whose name must parse as an
 * integer user ID. The member's display name is looked up in the Users table on every read. Errors
 * are appended as timestamped lines to App_Data/error.log, and one shared MailServer hands out
 * email senders for a named mailbox.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.Web.Hosting;

namespace ASP
{
    /// <summary>The application, named by bin/App_global.asax.compiled.</summary>
    public class global_asax : System.Web.HttpApplication
    {
    }
}

namespace QuasaLia.WACommon.Web
{
    public class BasePage : System.Web.UI.Page
    {
        public WebUser CurrentUser
        {
            // A new WebUser is built on every get, so each DisplayName read through it queries the
            // database again.
            get { return new WebUser(Context.User.Identity); }
        }
    }

    /// <summary>The member signed in through Forms authentication by UserId.</summary>
    public class WebUser
    {
        public WebUser(IIdentity identity)
        {
            IsAuthenticated = identity.IsAuthenticated;
            // int.Parse throws FormatException when an authenticated name is not an integer;
            // anonymous users keep UserId 0.
            if (IsAuthenticated) UserId = int.Parse(identity.Name);
        }

        public bool IsAuthenticated { get; private set; }

        public int UserId { get; private set; }

        public string DisplayName
        {
            // Null when no Users row has this ID, because GetModel returns null and the
            // null-conditional passes it on.
            get { return new QuasaLia.WADAL.Users.User().GetModel(UserId)?.NickName; }
        }
    }
}

namespace QuasaLia.WACommon.Log
{
    public static class Logger
    {
        public static void WriteErrorLog(object error)
        {
            // The lock serializes appends within this process, so lines from concurrent requests
            // do not interleave; the timestamp uses local server time.
            lock (typeof(Logger)) File.AppendAllText(HostingEnvironment.MapPath("~/App_Data/error.log"), DateTime.Now + " " + error + Environment.NewLine);
        }
    }
}

namespace QuasaLia.WACommon.Email
{
    public class MailServer
    {
        public static readonly MailServer Instance = new MailServer();

        public Bingo.Infrastructure.Emails.BingoEmail CreateBingoEmail(string mailbox)
        {
            return new Bingo.Infrastructure.Emails.BingoEmail(mailbox);
        }
    }
}
