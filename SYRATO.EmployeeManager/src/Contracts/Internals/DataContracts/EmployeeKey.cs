/*
 * Internal key pairing a company id with an employee id.
 */
namespace SYRATO.EmployeeManager.Contracts.Internals.DataContracts
{
   internal class EmployeeKey
   {
      public int CompanyId { get; set; }
      public int Id { get; set; }
   }
}
