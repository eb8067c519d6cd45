// Stand-in for the Bingo.Infrastructure.Emails library. Template App_Data/Templates/NAME.txt: subject line, then body.
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net.Configuration;
using System.Net.Mail;
using System.Web;

namespace Bingo.Infrastructure.Emails
{
    public class BingoEmail
    {
        private readonly string mailbox;

        public BingoEmail(string mailbox)
        {
            this.mailbox = mailbox;
        }

        public void Send(MailAddress to, string templateName, IDictionary<string, string> model)
        {
            string text = File.ReadAllText(HttpRuntime.AppDomainAppPath + "App_Data/Templates/" + templateName + ".txt");
            foreach (KeyValuePair<string, string> pair in model) text = text.Replace("{" + pair.Key + "}", pair.Value);
            string[] parts = text.Split(new[] { '\n' }, 2);
            SmtpSection smtp = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
            MailAddress from = new MailAddress(mailbox + "@" + new MailAddress(smtp.From).Host);
            // Mono's SmtpClient does not read the delivery method from mailSettings.
            string pickup = Path.Combine(HttpRuntime.AppDomainAppPath, smtp.SpecifiedPickupDirectory.PickupDirectoryLocation ?? "");
            using (SmtpClient client = new SmtpClient { DeliveryMethod = smtp.DeliveryMethod, PickupDirectoryLocation = pickup })
                client.Send(new MailMessage(from, to) { Subject = parts[0], Body = parts[1] });
        }
    }
}
