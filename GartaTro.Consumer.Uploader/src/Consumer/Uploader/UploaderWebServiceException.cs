/*
 * Exception for upload web service errors, with a message and an optional inner exception.
 */
using System;

namespace GartaTro.Consumer.Uploader
{
	public class UploaderWebServiceException : Exception
	{
		public UploaderWebServiceException(string msg) : base(msg)
		{
		}

		public UploaderWebServiceException(string msg, Exception inner) : base(msg, inner)
		{
		}
	}
}
