/*
 * Declares a contract for opening an email draft, plus a flag reporting whether sending is
 * possible.
 */
using System.Collections.Generic;

namespace SyteTra.Core.Email.Interfaces
{
    public interface IEmailService
    {
        bool CanSend { get; }
        void ShowDraft(string subject, string body, bool html, string to,
            IEnumerable<string> attachments = null,
            bool zipAttachments = false,
            string zipFileName = null);
        /// <summary>
        /// Overload taking separate recipient, copy and blind-copy arrays; attachments default to
        /// null and zipping is off.
        /// </summary>
        void ShowDraft(string subject, string body, bool html, string[] to, string[] cc, string[] bcc, IEnumerable<string> attachments = null,
            bool zipAttachments = false,
            string zipFileName = null);
    }
}
