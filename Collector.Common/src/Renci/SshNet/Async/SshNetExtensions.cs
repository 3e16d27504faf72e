/*
 * Turns SSH.NET's Begin/End asynchronous calls on SftpClient and SshCommand into Tasks. Each
 * method starts the operation by calling the Begin method at once. TaskFactory.FromAsync then runs
 * the matching End method when the IAsyncResult completes, so the task carries the End method's
 * result or exception. An exception thrown by a Begin method escapes the extension method directly
 * instead of faulting a task. The task runs on the given scheduler, else on the given factory's
 * scheduler, else on TaskScheduler.Current.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;

namespace Renci.SshNet.Async
{
    /// <summary>
    ///     Extension methods for async methods on some of the <see cref="BaseClient" /> derived classes in SSH.NET.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class SshNetExtensions
    {
        /// <summary>
        /// listCallback is passed to BeginListDirectory as its progress callback. The AsyncCallback
        /// and state are null because the task takes their place.
        /// </summary>
        public static Task<System.Collections.Generic.IEnumerable<Sftp.SftpFile>> ListDirectoryAsync(this  SftpClient client, string path, Action<int> listCallback = null, TaskFactory<System.Collections.Generic.IEnumerable<Sftp.SftpFile>> factory = null, TaskCreationOptions creationOptions = TaskCreationOptions.None, TaskScheduler scheduler = null)
        {
            // Without a factory, the shared Task<T>.Factory is used, and when no scheduler is
            // passed either, TaskScheduler.Current is used.
            return (factory ?? Task<System.Collections.Generic.IEnumerable<Sftp.SftpFile>>.Factory).FromAsync(
                client.BeginListDirectory(path, null, null, listCallback),
                client.EndListDirectory,
                creationOptions: creationOptions,
                scheduler: scheduler ?? factory?.Scheduler ?? TaskScheduler.Current );
        }

        /// <summary>
        /// Downloads path into output without a progress callback.
        /// </summary>
        public static Task DownloadAsync(this SftpClient client, string path, Stream output, TaskFactory factory = null, TaskCreationOptions creationOptions = TaskCreationOptions.None, TaskScheduler scheduler = null)
        {
            // Uses the non-generic TaskFactory because EndDownloadFile returns nothing.
            return (factory ?? Task.Factory).FromAsync(
                client.BeginDownloadFile(path, output),
                client.EndDownloadFile,
                creationOptions: creationOptions,
                scheduler: scheduler ?? factory?.Scheduler ?? TaskScheduler.Current );
        }

        /// <summary>
        /// downloadCallback goes to BeginDownloadFile as its progress callback.
        /// </summary>
        public static Task DownloadAsync(this SftpClient client, string path, Stream output, Action<ulong> downloadCallback, TaskFactory factory = null, TaskCreationOptions creationOptions = TaskCreationOptions.None, TaskScheduler scheduler = null)
        {
            return (factory ?? Task.Factory).FromAsync(
                client.BeginDownloadFile(path, output, null, null, downloadCallback),
                client.EndDownloadFile,
                creationOptions: creationOptions,
                scheduler: scheduler ?? factory?.Scheduler ?? TaskScheduler.Current );
        }

        /// <summary>
        /// Uploads input to path; uploadCallback may be null.
        /// </summary>
        public static Task UploadAsync(this SftpClient client, Stream input, string path, Action<ulong> uploadCallback = null, TaskFactory factory = null, TaskCreationOptions creationOptions = TaskCreationOptions.None, TaskScheduler scheduler = null)
        {
            return (factory ?? Task.Factory).FromAsync(
                client.BeginUploadFile(input, path, null, null, uploadCallback),
                client.EndUploadFile,
                creationOptions: creationOptions,
                scheduler: scheduler ?? factory?.Scheduler ?? TaskScheduler.Current);
        }

        /// <summary>
        /// canOverride is passed to BeginUploadFile unchanged. The other parameters work as in the
        /// overload above.
        /// </summary>
        public static Task UploadAsync(this SftpClient client, Stream input, string path, bool canOverride, Action<ulong> uploadCallback = null, TaskFactory factory = null, TaskCreationOptions creationOptions = TaskCreationOptions.None, TaskScheduler scheduler = null)
        {
            return (factory ?? Task.Factory).FromAsync(
                client.BeginUploadFile(input, path, canOverride, null, null, uploadCallback),
                client.EndUploadFile,
                creationOptions: creationOptions,
                scheduler: scheduler ?? factory?.Scheduler ?? TaskScheduler.Current );
        }

        /// <summary>
        /// The task's result is the sequence that EndSynchronizeDirectories returns.
        /// </summary>
        public static Task<System.Collections.Generic.IEnumerable<FileInfo>> SynchronizeDirectoriesAsync(this SftpClient client, string sourcePath, string destinationPath, string searchPattern, TaskFactory<System.Collections.Generic.IEnumerable<FileInfo>> factory = null, TaskCreationOptions creationOptions = TaskCreationOptions.None, TaskScheduler scheduler = null)
        {
            return (factory ?? Task<System.Collections.Generic.IEnumerable<FileInfo>>.Factory).FromAsync(
                client.BeginSynchronizeDirectories(sourcePath, destinationPath, searchPattern, null, null),
                client.EndSynchronizeDirectories,
                creationOptions: creationOptions,
                scheduler: scheduler ?? factory?.Scheduler ?? TaskScheduler.Current );
        }

        /// <summary>
        /// Runs the command text already set on command. The task's result is the string that
        /// EndExecute returns.
        /// </summary>
        public static Task<string> ExecuteAsync(this  SshCommand command, TaskFactory<string> factory = null, TaskCreationOptions creationOptions = TaskCreationOptions.None, TaskScheduler scheduler = null)
        {
            return (factory ?? Task<string>.Factory).FromAsync(
                command.BeginExecute(),
                command.EndExecute,
                creationOptions: creationOptions,
                scheduler: scheduler ?? factory?.Scheduler ?? TaskScheduler.Current);
        }

        /// <summary>
        /// Passes commandText to BeginExecute, so the given text is what runs on this command
        /// object.
        /// </summary>
        public static Task<string> ExecuteAsync(this  SshCommand command, string commandText, TaskFactory<string> factory = null, TaskCreationOptions creationOptions = TaskCreationOptions.None, TaskScheduler scheduler = null)
        {
            return (factory ?? Task<string>.Factory).FromAsync(
                command.BeginExecute(commandText, null, null),
                command.EndExecute,
                creationOptions: creationOptions,
                scheduler: scheduler ?? factory?.Scheduler ?? TaskScheduler.Current);
        }
    }
}
