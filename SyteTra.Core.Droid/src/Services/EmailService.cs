/*
 * Builds one line of text describing a mail draft and hands it to Phone.HandOut. The
 * single-recipient overload forwards to the array overload with no cc or bcc. Join drops empty
 * entries, and an empty or null cc, bcc or attachment list leaves its part out of the line.
 */
using System.Collections.Generic;
using System.Linq;
using SyteTra.Core.Droid;
using SyteTra.Core.Email.Interfaces;
using PhoneState;

[assembly: Xamarin.Forms.Dependency(typeof(EmailService))]
namespace SyteTra.Core.Droid
{
    /// <summary>
    /// Hands a mail draft to the phone's mail app.
    /// </summary>
    public class EmailService : IEmailService
    {
        public bool CanSend => true;

        public void ShowDraft(string subject, string body, bool html, string to,
            IEnumerable<string> attachments = null,
            bool zipAttachments = false,
            string zipFileName = null)
        {
            ShowDraft(subject, body, html, new[] { to }, null, null, attachments, zipAttachments, zipFileName);
        }

        public void ShowDraft(string subject, string body, bool html, string[] to, string[] cc, string[] bcc, IEnumerable<string> attachments = null,
            bool zipAttachments = false,
            string zipFileName = null)
        {
            // Join throws on a null array. A list of only empty addresses gives "mail to=" with
            // nothing after it.
            var draft = "mail to=" + Join(to);
            if (cc?.Length > 0)
                draft += " cc=" + Join(cc);
            if (bcc?.Length > 0)
                draft += " bcc=" + Join(bcc);
            // A null subject or body concatenates as empty text, so its label stays with nothing
            // after it.
            draft += " subject=" + subject + " body=" + body;
            if (attachments?.Any() == true)
                draft += " attachments=" + Join(attachments);
            Phone.HandOut(draft);
        }

        private static string Join(IEnumerable<string> addresses) =>
            string.Join(",", addresses.Where(a => !string.IsNullOrEmpty(a)));
    }
}
