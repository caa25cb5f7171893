using System;
using SYRATO.LicenseServer_.Abstractions;

namespace SYRATO.LicenseServer_
{
	/// <summary>
	/// Implements IServiceInfo with a base URI that is set when the instance is created and never
	/// changes.
	/// </summary>
	public class ServiceInfo : IServiceInfo
	{
		public Uri BaseUri { get; } = new Uri("http://TODO");
	}
}
