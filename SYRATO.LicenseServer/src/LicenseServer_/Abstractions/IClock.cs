/*
 * Abstracts the current local date and time behind an interface, so callers can be given a
 * different clock.
 */
using System;

namespace SYRATO.LicenseServer_.Abstractions
{
	interface IClock
	{
		DateTime Now { get; }
		DateTime Today { get; }
	}
}
