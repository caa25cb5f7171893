using SYRATO.EmployeeManager;

namespace SYRATO.SELLEZO.Communication
{
  /// <summary>
  /// Creates IManager instances.
  /// </summary>
  public interface IEmployeeManagerFactory
  {
    IManager CreateManager();
  }
}
