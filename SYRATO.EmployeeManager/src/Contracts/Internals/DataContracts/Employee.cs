/*
 * The internal employee record that the query handlers return. AutoMapper copies it onto the
 * public Employee by matching property names.
 */
namespace SYRATO.EmployeeManager.Contracts.Internals.DataContracts
{
   internal class Employee
   {
      public EmployeeKey Key { get; set; }

      public string ShortName { get; set; }

      public string Signature { get; set; }

      public string PhoneInternally { get; set; }

      public string PersonnelNumber { get; set; }

      public bool Active { get; set; }

      public AddressKeyDto AddressKey { get; set; }

      public string Email { get; set; }
   }
}
