/*
 * The message MailTo.SendEmailMessage opens in the mail program, and the error it throws on a
 * nonzero MAPI result. The support bundle and the save-to-zip consumer use them.
 */
using System;

namespace GartaTro.Collector.Common.Helper;

public class MailToMessage
{
    public string[] ToRecipients { get; set; }
    public string[] CcRecipients { get; set; }
    public string[] BccRecipients { get; set; }
    public string Subject { get; set; }
    public string Body { get; set; }
    public string[] AttachFiles { get; set; }
    /// <summary>
    /// Window that owns the mail dialog (IntPtr.Zero: none).
    /// </summary>
    public IntPtr OwnerHwnd { get; set; }
}

public class MailToException : Exception
{
    public MailToException(int mapiErrorCode) : base($"Sending the e-mail failed (MAPI error {mapiErrorCode}).")
    {
        MapiErrorCode = mapiErrorCode;
    }

    public int MapiErrorCode { get; }
}
