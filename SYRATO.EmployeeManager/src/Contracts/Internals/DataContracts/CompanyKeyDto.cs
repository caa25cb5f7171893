/*
 * An immutable company key that can only be built through Create, which rejects 0 and lets
 * negative ids through.
 */
using System;

namespace SYRATO.EmployeeManager.Contracts.Internals.DataContracts
{
   internal class CompanyKeyDto
   {
      private CompanyKeyDto(int id)
      {
         Id = id;
      }

      public int Id { get; }

      public static CompanyKeyDto Create(int id)
      {
         // Only zero is refused here, so -3 is accepted. Manager.GetActivEmployees checks for
         // values of zero or below before it gets this far.
         if (id == 0)
         {
            throw new ArgumentException("id darf nicht 0 sein.", nameof(id));
         }

         return new CompanyKeyDto(id);
      }
   }
}
