using System;
using SYRATO.LicenseServer_.Abstractions;

namespace SYRATO.LicenseServer_
{
	/// <summary>
	/// Implements IClock by returning the local system time from DateTime directly.
	/// </summary>
	public class StandardClock : IClock
	{
		public DateTime Now => DateTime.Now;

		public DateTime Today => DateTime.Today;
	}
}
