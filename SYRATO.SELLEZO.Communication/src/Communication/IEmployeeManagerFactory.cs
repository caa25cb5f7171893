/*
 * Declares a factory contract that produces an IManager on each call.
 */
using SYRATO.EmployeeManager;

namespace SYRATO.SELLEZO.Communication_
{
  public interface IEmployeeManagerFactory
  {
    IManager CreateManager();
  }
}
