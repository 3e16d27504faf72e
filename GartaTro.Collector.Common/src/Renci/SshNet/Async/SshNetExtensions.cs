#nullable enable
#pragma warning disable

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;
using Renci.SshNet;
using Renci.SshNet.Sftp;

namespace Renci.SshNet.Async
{ 
	/// <summary>
	/// Adds useful async/awaitable methods to the SshNet library, filling in member functions that are missing, and greatly
	///   increasing their performance for file transfers, etc.<br />
	/// E.G., this is much faster than just using SftpClient.DownloadFile(path, stream) etc.<br />
	/// To use:<br />
	/// <code>
	/// await client.DownloadAsync(path, stream);
	/// await client.UploadAsync(stream, path, canOverride: true);
	/// ...etc.
	/// </code>
	/// </summary>
	[ExcludeFromCodeCoverage]
	public static class SshNetExtensions
	{ 
		/// <summary>
		/// Performs <see cref="SftpClient.BeginListDirectory(string,System.AsyncCallback,object,System.Action{int})"/> + 
		///   <see cref="SftpClient.EndListDirectory"/> in an easy to use interface, as a single awaitable method.
		/// </summary>
		/// <param name="path">Server Path of the remote directory.</param>
		/// <param name="listCallback">
		///   An optional callback that is invoked after each file is retrieved, with the total number of files so far
		///   retrieved. <br />
		/// Thus, if a block of code passes this function a lambda like { (n) => Console.WriteLine(n) }, it will see a
		///   message printed on the console after each file the server provides is read into memory.
		/// </param>
		/// <param name="factory">Task factory to use, or default if not specified: <see cref="Task{TResult}.Factory"/></param>
		/// <param name="creationOptions">Task creation options, if not default: <see cref="TaskCreationOptions.None"/></param>
		/// <param name="scheduler">Task scheduler if not default: result of <see cref="TaskScheduler.Current"/></param>
		/// <seealso cref="SftpClient.BeginListDirectory(string, AsyncCallback, object, Action{int})"/>
		/// <seealso cref="SftpClient.EndListDirectory"/>
		/// <seealso cref="TaskFactory.FromAsync{TArg1}"/>
		public static Task<IEnumerable<ISftpFile>> ListDirectoryAsync(this SftpClient client,
			string path,
			Action<int>? listCallback = null,
			TaskFactory<IEnumerable<ISftpFile>>? factory = null,
			TaskCreationOptions creationOptions = TaskCreationOptions.None,
			TaskScheduler? scheduler = null)
		{
			// The Begin call runs immediately, as an argument, so the transfer starts before
			// FromAsync wraps it; the factory, options and scheduler only affect the continuation
			// that calls EndListDirectory.
			factory ??= Task<IEnumerable<ISftpFile>>.Factory;
			// The scheduler falls back to the factory's own scheduler, then to the current one, so
			// an explicit argument always wins.
			return factory.FromAsync(
				client.BeginListDirectory(path, null, null, listCallback),
				client.EndListDirectory,
				creationOptions,
				scheduler ?? factory.Scheduler ?? TaskScheduler.Current);
		}
		
		/// <summary>
		/// Performs <see cref="SftpClient.BeginDownloadFile(string,Stream)"/> + <see cref="SftpClient.EndDownloadFile"/> 
		///   in an easy to use interface, as a single awaitable method.
		/// </summary>
		/// <param name="path">Server Path of the source file.</param>
		/// <param name="output">Stream to save the file contained at the file path into.</param>
		/// <param name="factory">Task factory to use, or default if not specified: <see cref="Task.Factory"/></param>
		/// <param name="creationOptions">Task creation options, if not default: <see cref="TaskCreationOptions.None"/></param>
		/// <param name="scheduler">Task scheduler if not default: result of <see cref="TaskScheduler.Current"/></param>
		/// <seealso cref="SftpClient.BeginDownloadFile(string, Stream)"/>
		/// <seealso cref="SftpClient.EndDownloadFile"/>
		/// <seealso cref="TaskFactory.FromAsync(IAsyncResult, Action{IAsyncResult})"/>
		public static Task DownloadAsync(this SftpClient client,
			string path,
			Stream output,
			TaskFactory? factory = null,
			TaskCreationOptions creationOptions = TaskCreationOptions.None,
			TaskScheduler? scheduler = null)
		{
			// Task.Factory is the shared default factory, so when no factory is passed the result
			// follows the caller's ambient scheduler.
			factory ??= Task.Factory;
			// The download begins here, before the returned task exists; an exception thrown
			// synchronously by BeginDownloadFile escapes this call instead of faulting the task.
			return factory.FromAsync(
				client.BeginDownloadFile(path, output),
				client.EndDownloadFile,
				creationOptions,
				scheduler ?? factory.Scheduler ?? TaskScheduler.Current);
		}
		
		/// <summary>
		/// Performs <see cref="SftpClient.BeginDownloadFile(string,Stream)"/> + <see cref="SftpClient.EndDownloadFile"/> 
		///   in an easy to use interface, as a single awaitable method.
		/// </summary>
		/// <param name="path">Server Path of the source file.</param>
		/// <param name="output">Stream to save the file contained at the file path into.</param>
		/// <param name="downloadCallback">
		/// An optional callback that is invoked after each file block is downloaded, with the total number of bytes 
		///   transferred so far. <br />
		/// Thus, if a block of code passes this function a lambda like { (n) => Console.WriteLine(n) }, it will see a
		///   message printed on the console after each block of data that the server provides is read into memory. <br />
		/// By default, a block is generally 16k or so, meaning this will print out once every 16k bytes or so sent.
		/// </param>
		/// <param name="factory">Task factory to use, or default if not specified: <see cref="Task.Factory"/></param>
		/// <param name="creationOptions">Task creation options, if not default: <see cref="TaskCreationOptions.None"/></param>
		/// <param name="scheduler">Task scheduler if not default: result of <see cref="TaskScheduler.Current"/></param>
		/// <seealso cref="SftpClient.BeginDownloadFile(string, Stream)"/>
		/// <seealso cref="SftpClient.EndDownloadFile"/>
		/// <seealso cref="TaskFactory.FromAsync(IAsyncResult, Action{IAsyncResult})"/>
		public static Task DownloadAsync(this SftpClient client,
			string path,
			Stream output,
			Action<ulong> downloadCallback,
			TaskFactory? factory = null,
			TaskCreationOptions creationOptions = TaskCreationOptions.None,
			TaskScheduler? scheduler = null)
		{
			// The same as the overload without a callback, except that downloadCallback is handed
			// to the client and receives the running byte total.
			factory ??= Task.Factory;
			// The callback runs on whatever thread SSH.NET reports progress from, not on the
			// scheduler given here.
			return factory.FromAsync(
				client.BeginDownloadFile(path, output, null, null, downloadCallback),
				client.EndDownloadFile,
				creationOptions,
				scheduler ?? factory.Scheduler ?? TaskScheduler.Current);
		}
		
		/// <summary>
		/// Performs <see cref="SftpClient.BeginUploadFile(Stream,string,AsyncCallback,object,Action{ulong})"/> + 
		///   <see cref="SftpClient.EndUploadFile"/> in an easy to use interface, as a single awaitable method.
		/// </summary>
		/// <param name="input">File to upload into the given path.</param>
		/// <param name="path">Server Path of the destination file.</param>
		/// <param name="uploadCallback">
		/// An optional callback that is invoked after each file block is uploaded, with the total number of bytes 
		///   transferred so far. <br />
		/// Thus, if a block of code passes this function a lambda like { (n) => Console.WriteLine(n) }, it will see a
		///   message printed on the console after each block of data that the server provides is written into the remote
		///   file. <br />
		/// By default, a block is generally 16k or so, meaning this will print out once every 16k bytes or so sent.
		/// </param>
		/// <param name="factory">Task factory to use, or default if not specified: <see cref="Task.Factory"/></param>
		/// <param name="creationOptions">Task creation options, if not default: <see cref="TaskCreationOptions.None"/></param>
		/// <param name="scheduler">Task scheduler if not default: result of <see cref="TaskScheduler.Current"/></param>
		/// <seealso cref="SftpClient.BeginUploadFile(Stream, string, AsyncCallback, object, Action{ulong})"/>
		/// <seealso cref="SftpClient.EndUploadFile"/>
		/// <seealso cref="TaskFactory.FromAsync(IAsyncResult, Action{IAsyncResult})"/>
		public static Task UploadAsync(this SftpClient client,
			Stream input,
			string path,
			Action<ulong>? uploadCallback = null,
			TaskFactory? factory = null,
			TaskCreationOptions creationOptions = TaskCreationOptions.None,
			TaskScheduler? scheduler = null)
		{
			// No callback is passed as null, so the upload still runs, just without any progress
			// reports.
			factory ??= Task.Factory;
			// The overwrite behaviour is whatever this BeginUploadFile overload uses by default;
			// use the canOverride overload to choose it.
			return factory.FromAsync(
				client.BeginUploadFile(input, path, null, null, uploadCallback),
				client.EndUploadFile,
				creationOptions,
				scheduler ?? factory.Scheduler ?? TaskScheduler.Current);
		}
		
		/// <summary>
		/// Performs <see cref="SftpClient.BeginUploadFile(Stream, string, bool, AsyncCallback, object, Action{ulong})"/> + 
		///   <see cref="SftpClient.EndUploadFile"/> in an easy to use interface, as a single awaitable method.
		/// </summary>
		/// <param name="input">File to upload into the given path.</param>
		/// <param name="path">Server Path of the destination file.</param>
		/// <param name="canOverride">If true, the file is overwritten if it exists.</param>
		/// <param name="uploadCallback">
		/// An optional callback that is invoked after each file block is uploaded, with the total number of bytes 
		///   transferred so far. <br />
		/// Thus, if a block of code passes this function a lambda like { (n) => Console.WriteLine(n) }, it will see a
		///   message printed on the console after each block of data that the server provides is written into the remote
		///   file. <br />
		/// By default, a block is generally 16k or so, meaning this will print out once every 16k bytes or so sent.
		/// </param>
		/// <param name="factory">Task factory to use, or default if not specified: <see cref="Task.Factory"/></param>
		/// <param name="creationOptions">Task creation options, if not default: <see cref="TaskCreationOptions.None"/></param>
		/// <param name="scheduler">Task scheduler if not default: result of <see cref="TaskScheduler.Current"/></param>
		/// <seealso cref="SftpClient.BeginUploadFile(Stream, string, AsyncCallback, object, Action{ulong})"/>
		/// <seealso cref="SftpClient.EndUploadFile"/>
		/// <seealso cref="TaskFactory.FromAsync(IAsyncResult, Action{IAsyncResult})"/>
		public static Task UploadAsync(this SftpClient client,
			Stream input,
			string path,
			bool canOverride,
			Action<ulong>? uploadCallback = null,
			TaskFactory? factory = null,
			TaskCreationOptions creationOptions = TaskCreationOptions.None,
			TaskScheduler? scheduler = null)
		{
			// When canOverride is false the upload should fail if the remote file exists, and that
			// failure surfaces when the task completes.
			factory ??= Task.Factory;
			// The input stream is read by the client in the background, so the caller must keep it
			// open until the task finishes.
			return factory.FromAsync(
				client.BeginUploadFile(input, path, canOverride, null, null, uploadCallback),
				client.EndUploadFile,
				creationOptions,
				scheduler ?? factory.Scheduler ?? TaskScheduler.Current);
		}
		
		/// <summary>
		/// Performs <see cref="SftpClient.BeginSynchronizeDirectories(string,string,string,AsyncCallback,object)"/> + 
		///   <see cref="SftpClient.EndSynchronizeDirectories"/> in an easy to use interface, as a single awaitable method.
		/// </summary>
		/// <param name="sourcePath">The source path.</param>
		/// <param name="destinationPath">The destination path.</param>
		/// <param name="searchPattern">The search pattern to everything is allowed.</param>
		/// <param name="factory">Task factory to use, or default if not specified: <see cref="Task{TResult}.Factory"/></param>
		/// <param name="creationOptions">Task creation options, if not default: <see cref="TaskCreationOptions.None"/></param>
		/// <param name="scheduler">Task scheduler if not default: result of <see cref="TaskScheduler.Current"/></param>
		/// <seealso cref="SftpClient.BeginSynchronizeDirectories(string, string, string, AsyncCallback, object)"/>
		/// <seealso cref="SftpClient.EndSynchronizeDirectories"/>
		/// <seealso cref="TaskFactory.FromAsync{TArg1}"/>
		public static Task<IEnumerable<FileInfo>> SynchronizeDirectoriesAsync(this SftpClient client,
			string sourcePath,
			string destinationPath,
			string searchPattern,
			TaskFactory<IEnumerable<FileInfo>>? factory = null,
			TaskCreationOptions creationOptions = TaskCreationOptions.None,
			TaskScheduler? scheduler = null)
		{
			// The result lists the files the synchronization touched, handed back through
			// EndSynchronizeDirectories.
			factory ??= Task<IEnumerable<FileInfo>>.Factory;
			// The search pattern is passed straight to the client; this wrapper adds no default.
			return factory.FromAsync(
				client.BeginSynchronizeDirectories(sourcePath, destinationPath, searchPattern, null, null),
				client.EndSynchronizeDirectories,
				creationOptions,
				scheduler ?? factory.Scheduler ?? TaskScheduler.Current);
		}
		
		/// <summary>
		/// Performs <see cref="SshCommand.BeginExecute()"/> + <see cref="SshCommand.EndExecute(IAsyncResult)"/> in an easy 
		///   to use interface, as a single awaitable method.
		/// </summary>
		/// <param name="factory">Task factory to use, or default if not specified: <see cref="Task{TResult}.Factory"/></param>
		/// <param name="creationOptions">Task creation options, if not default: <see cref="TaskCreationOptions.None"/></param>
		/// <param name="scheduler">Task scheduler if not default: result of <see cref="TaskScheduler.Current"/></param>
		/// <seealso cref="SshCommand.BeginExecute()"/>
		/// <seealso cref="SshCommand.EndExecute(IAsyncResult)"/>
		/// <seealso cref="TaskFactory.FromAsync{TArg1}"/>
		public static Task<string> ExecuteAsync(this SshCommand command,
			TaskFactory<string>? factory = null,
			TaskCreationOptions creationOptions = TaskCreationOptions.None,
			TaskScheduler? scheduler = null)
		{
			// This overload runs the command's existing text; the result is the command output
			// returned by EndExecute.
			factory ??= Task<string>.Factory;
			// The command starts before the task is created, so cancelling or discarding the task
			// does not stop it.
			return factory.FromAsync(
				command.BeginExecute(),
				command.EndExecute,
				creationOptions,
				scheduler ?? factory.Scheduler ?? TaskScheduler.Current);
		}
		
		/// <summary>
		/// Performs <see cref="SshCommand.BeginExecute(string)"/> + <see cref="SshCommand.EndExecute(IAsyncResult)"/> in an
		///   easy to use interface, as a single awaitable method.
		/// </summary>
		/// <param name="commandText">The command text.</param>
		/// <param name="factory">Task factory to use, or default if not specified: <see cref="Task{TResult}.Factory"/></param>
		/// <param name="creationOptions">Task creation options, if not default: <see cref="TaskCreationOptions.None"/></param>
		/// <param name="scheduler">Task scheduler if not default: result of <see cref="TaskScheduler.Current"/></param>
		/// <seealso cref="SshCommand.BeginExecute(string)"/>
		/// <seealso cref="SshCommand.EndExecute(IAsyncResult)"/>
		/// <seealso cref="TaskFactory.FromAsync{TArg1}"/>
		public static Task<string> ExecuteAsync(this SshCommand command,
			string commandText,
			TaskFactory<string>? factory = null,
			TaskCreationOptions creationOptions = TaskCreationOptions.None,
			TaskScheduler? scheduler = null)
		{
			// commandText replaces the command's text for this execution.
			factory ??= Task<string>.Factory;
			return factory.FromAsync(
				command.BeginExecute(commandText, null, null),
				command.EndExecute,
				creationOptions,
				scheduler ?? factory.Scheduler ?? TaskScheduler.Current);
		}
	}
}
#pragma warning restore
