/*
 * Builds the AutoMapper configuration that Manager uses to move between public and internal
 * contracts. Employee and AddressKeyDto map only from internal to public, and clone parameters
 * only from public to internal. EmployeeKey maps both ways. CompanyKey maps to the internal
 * CompanyKeyDto.
 */
using AutoMapper;
using SYRATO.EmployeeManager.Contracts.DataContracts;
using SYRATO.EmployeeManager.Contracts.Internals.DataContracts;

namespace SYRATO.EmployeeManager
{
   internal static class Mappings
   {
      internal static IMapper GetEmployeeMapper()
      {
         var config = new MapperConfiguration(cfg =>
         {
            cfg.CreateMap<Contracts.Internals.DataContracts.Employee, Contracts.DataContracts.Employee>();
            // CompanyKeyDto has a private constructor and validates in Create, so the conversion
            // calls Create. A key with Id 0 therefore fails during mapping.
            cfg.CreateMap<CompanyKey, CompanyKeyDto>().ConvertUsing(x => CompanyKeyDto.Create(x.Id));

            cfg.CreateMap<Contracts.DataContracts.EmployeeKey, Contracts.Internals.DataContracts.EmployeeKey>();
            cfg.CreateMap<Contracts.Internals.DataContracts.EmployeeKey, Contracts.DataContracts.EmployeeKey>();

            // Supplies the conversion for AddressKeyDto values, such as the internal Employee's
            // AddressKey property.
            cfg.CreateMap<Contracts.Internals.DataContracts.AddressKeyDto, AddressKey>();

            cfg.CreateMap<CloneEmployeeParams, Contracts.Internals.DataContracts.CloneEmployeeParamsDto>();
         }
         );

         return config.CreateMapper();
      }
   }
}
