using System;

namespace GartaTro.Collector.Common.Exceptions;

/// <summary>
/// The two-argument form joins title and message as "title: message".
/// </summary>
public class GartaTroException : Exception
{
	public GartaTroException(string message) : base(message) { }
	public GartaTroException(string title, string message): base($"{title}: {message}") { }
}
