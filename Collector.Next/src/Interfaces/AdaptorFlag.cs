/*
 * Combinable bit flags marking how an adaptor is exposed; Default sets none.
 */
using System;

namespace Collector.Next.Interfaces
{
	[Flags]
	public enum AdaptorFlag
	{
		Default = 0x00,
		Hidden = 0x01,
		Disabled = 0x02,
		Internal = 0x04,
		DoNotRegister = 0x08,
	}
}
