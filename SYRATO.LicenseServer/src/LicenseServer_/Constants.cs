/*
 * Holds the one-hour pause that follows a failed license package refresh.
 */
namespace SYRATO.LicenseServer_
{
  using System;

  public class Constants
  {
    public static readonly TimeSpan LicenseRefreshWaitingPeriod = TimeSpan.FromHours(1);
  }
}
