/*
 * Opens the user's default mail program with a prefilled message through the Simple MAPI function
 * MAPISendMailW. The message is first validated and its optional lists are replaced by empty
 * arrays. Recipients and attachments are then copied into unmanaged arrays of descriptor
 * structures, and the blocking dialog call runs on a pool thread. A return of 1 becomes
 * MailToUserCancelledException, and any other nonzero code becomes MailToException. Cleanup in a
 * finally block always frees the unmanaged arrays and the strings inside them.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using IO = System.IO.Path;

namespace GartaTro.Collector.Common.Helper
{
    [ExcludeFromCodeCoverage]
    public class MailTo
    {
        /// <summary>
        /// Values are the Simple MAPI recipient classes and are written into
        /// MapiRecipientDescriptor.Class as plain ints.
        /// </summary>
        private enum MapiRecipientClass
        {
            From = 0x0000, // Reserved
            To = 0x0001,
            Cc = 0x0002,
            Bcc = 0x0003
        }

        /// <summary>
        /// Declared as classes, so P/Invoke passes them as pointers. Field order and the Unicode
        /// charset must match the native wide-character structures, since strings are marshalled as
        /// UTF-16 pointers for the W entry point.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class MapiMessage
        {
            public int Reserved;
            public string Subject;
            public string BodyText;
            public string MessageType;
            public string DateReceived;
            public string ConversationID;
            public int Flags;
            public IntPtr Originator;
            public int RecipientCount;
            public IntPtr Recipients;
            public int AttachmentCount;
            public IntPtr AttachmentFilePaths;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class MapiFileDescriptor
        {
            public int Reserved;
            public int Flags;
            public int Position;
            public string Path;
            public string Name;
            public IntPtr Type;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class MapiRecipientDescriptor
        {
            public int Reserved;
            public int Class;
            public string Name;
            public string Address;
            public int EntryIdSize;
            public IntPtr EntryId;
        }

        /// <summary>
        /// MapiDialog shows the compose window instead of sending silently; MapiLogonUi lets the
        /// mail program ask the user to log on if needed.
        /// </summary>
        private const int MapiLogonUi = 0x00000001;
        private const int MapiDialogModeless = 0x00000004;
        private const int MapiDialog = 0x00000008;

        [DllImport("MAPI32.DLL", EntryPoint = "MAPISendMailW")]
        private static extern int MAPISendMailW(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        /// <summary>
        /// Completes when the user sends or closes the compose dialog. Validation errors are thrown
        /// before any unmanaged memory is allocated.
        /// </summary>
        public static async Task SendEmailMessage(MailToMessage message)
        {
            ValidateMessage(ref message);
            // interop structures to send the actual mail
            MapiMessage mapiMessage = new MapiMessage()
            {
                Subject = message.Subject,
                BodyText = message.Body,
                RecipientCount = 0,
                Recipients = IntPtr.Zero,
                AttachmentCount = 0,
                AttachmentFilePaths = IntPtr.Zero
            };

            try
            {
                // The recipient array holds To, then Cc, then Bcc entries. The count on the next
                // line must equal the number of elements allocated, because cleanup walks exactly
                // that many.
                mapiMessage.Recipients = MakeRecipients(message.ToRecipients, message.CcRecipients, message.BccRecipients);
                mapiMessage.RecipientCount = message.ToRecipients.Length + message.CcRecipients.Length + message.BccRecipients.Length;
                mapiMessage.AttachmentFilePaths = MakeAttachments(message.AttachFiles);
                mapiMessage.AttachmentCount = message.AttachFiles.Length;

                // MAPISendMailW blocks until the dialog closes, so it runs on a pool thread and
                // the caller's thread is not held meanwhile; OwnerHwnd parents the dialog.
                int mapiResponse = await Task.Run(() =>
                {
                    return MAPISendMailW(IntPtr.Zero, message.OwnerHwnd, mapiMessage, MapiDialog | MapiLogonUi, 0);
                });

                // 1 is the Simple MAPI code for the user aborting, kept apart from real failures.
                if (mapiResponse == 1)
                {
                    throw new MailToUserCancelledException();
                }

                if (mapiResponse != 0)
                {
                    throw new MailToException(mapiResponse);
                }
            }
            finally
            {
                // just some cleanup
                MessageCleanup(ref mapiMessage);
            }
        }

        /// <summary>
        /// Only Subject and a non-empty To list are required. An empty To list also raises
        /// ArgumentNullException. The other fields are normalised so later code can read their
        /// Length without null checks.
        /// </summary>
        private static void ValidateMessage(ref MailToMessage msg)
        {
            if (msg == null)
            {
                throw new ArgumentNullException(nameof(msg));
            }
            if (string.IsNullOrWhiteSpace(msg.Subject))
            {
                throw new ArgumentException("msg can't be empty.");
            }
            if (msg.ToRecipients == null || !msg.ToRecipients.Any())
            {
                throw new ArgumentNullException(nameof(msg.ToRecipients));
            }

            msg.CcRecipients = msg.CcRecipients ?? new string[0];
            msg.BccRecipients = msg.BccRecipients ?? new string[0];
            msg.AttachFiles = msg.AttachFiles ?? new string[0];
            msg.Body = msg.Body ?? string.Empty;
        }

        /// <summary>
        /// Walks each array element by element to free the strings that StructureToPtr allocated
        /// inside each descriptor, then frees the array block itself. The counts must still match
        /// the allocations when this runs.
        /// </summary>
        private static void MessageCleanup(ref MapiMessage message)
        {
            if (message == null)
                return;

            int size = Marshal.SizeOf(typeof(MapiRecipientDescriptor));

            if (message.Recipients != IntPtr.Zero)
            {
                long runPtr = (long)message.Recipients;
                for (int i = 0; i < message.RecipientCount; i++)
                {
                    Marshal.DestroyStructure(new IntPtr(runPtr), typeof(MapiRecipientDescriptor));
                    runPtr += size;
                }

                Marshal.FreeHGlobal(message.Recipients);
                message.RecipientCount = 0;
                message.Recipients = IntPtr.Zero;
            }

            if (message.AttachmentFilePaths != IntPtr.Zero)
            {
                size = Marshal.SizeOf(typeof(MapiFileDescriptor));
                long runPtr = (long)message.AttachmentFilePaths;
                for (int i = 0; i < message.AttachmentCount; i++)
                {
                    Marshal.DestroyStructure(new IntPtr(runPtr), typeof(MapiFileDescriptor));
                    runPtr += size;
                }

                Marshal.FreeHGlobal(message.AttachmentFilePaths);
                message.AttachmentCount = 0;
                message.AttachmentFilePaths = IntPtr.Zero;
            }

            // Because the parameter is by ref, this also clears the caller's variable, so the
            // freed message cannot be used again.
            message = null;
        }

        /// <summary>
        /// Returns IntPtr.Zero for no attachments, which the caller pairs with a count of 0.
        /// </summary>
        private static IntPtr MakeAttachments(System.Collections.Generic.IReadOnlyCollection<string> fileAttachmentPaths)
        {
            if (fileAttachmentPaths == null || fileAttachmentPaths.Count == 0)
            {
                return IntPtr.Zero;
            }

            int sizeOfMapiFileDescriptor = Marshal.SizeOf(typeof(MapiFileDescriptor));
            // One contiguous block of Count × descriptor size; the loop below fills it slot by
            // slot by advancing a raw address.
            var fileAttachmentsPtr = Marshal.AllocHGlobal(fileAttachmentPaths.Count * sizeOfMapiFileDescriptor);
            long runPtr = (long)fileAttachmentsPtr;
            foreach (var file in fileAttachmentPaths)
            {
                // Name is the bare file name shown in the mail, Path the full path the mail
                // program reads. Position -1 means the attachment is not tied to a place in the
                // body text.
                MapiFileDescriptor fileDescriptor = new MapiFileDescriptor
                {
                    Position = -1,
                    Name = IO.GetFileName(file),
                    Path = file
                };

                // false because the slots are fresh, uninitialised memory with no earlier strings
                // to release.
                Marshal.StructureToPtr(fileDescriptor, new IntPtr(runPtr), false);
                runPtr += sizeOfMapiFileDescriptor;
            }

            return fileAttachmentsPtr;
        }

        /// <summary>
        /// Recipients are given only by display name, and the mail program resolves them to
        /// addresses. Cc and Bcc must not be null here; ValidateMessage ensures that.
        /// </summary>
        private static IntPtr MakeRecipients(System.Collections.Generic.IEnumerable<string> toRecipients, System.Collections.Generic.IEnumerable<string> ccRecipients, System.Collections.Generic.IEnumerable<string> bccRecipients)
        {
            if (toRecipients == null)
            {
                return IntPtr.Zero;
            }

            var recipients = new System.Collections.Generic.List<MapiRecipientDescriptor>();
            recipients.AddRange(toRecipients.Select(recipient => new MapiRecipientDescriptor { Class = (int)MapiRecipientClass.To, Name = recipient }));
            recipients.AddRange(ccRecipients.Select(recipient => new MapiRecipientDescriptor { Class = (int)MapiRecipientClass.Cc, Name = recipient }));
            recipients.AddRange(bccRecipients.Select(recipient => new MapiRecipientDescriptor { Class = (int)MapiRecipientClass.Bcc, Name = recipient }));

            int sizeOfRecipient = Marshal.SizeOf(typeof(MapiRecipientDescriptor));

            var recipientsPtr = Marshal.AllocHGlobal(recipients.Count * sizeOfRecipient);
            long runPtr = (long)recipientsPtr;

            foreach (MapiRecipientDescriptor recipient in recipients)
            {
                Marshal.StructureToPtr(recipient, new IntPtr(runPtr), false);
                runPtr += sizeOfRecipient;
            }

            return recipientsPtr;
        }
    }
    /// <summary>
    /// Derives from OperationCanceledException, so code that already catches cancellation also
    /// catches a user closing the mail dialog without sending.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class MailToUserCancelledException : OperationCanceledException
    {
        public MailToUserCancelledException() : base("User Cancelled email")
        { }
    }

}
