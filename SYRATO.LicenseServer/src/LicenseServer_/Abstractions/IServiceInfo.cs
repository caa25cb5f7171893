/*
 * Exposes one base URI to code that needs the service's address.
 */
using System;

namespace SYRATO.LicenseServer_.Abstractions
{
	interface IServiceInfo
	{
		Uri BaseUri { get; }
	}
}
