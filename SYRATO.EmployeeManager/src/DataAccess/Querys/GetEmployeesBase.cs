/*
 * Reads staff rows into Employee objects for derived query classes, which pass an optional filter
 * clause and its parameters to the shared Execute method. Columns are aliased to property names,
 * then each row becomes an Employee with a composite key and an optional address key.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using SYRATO.EmployeeManager.Contracts.Internals.DataContracts;
using SYRATO.EmployeeManager.DataAccess.Components;

namespace SYRATO.EmployeeManager.DataAccess.Querys
{
    internal abstract class GetEmployeesBase 
    {
        private readonly ISqlConnectionFactory _sqlConnectionFactory;

        protected GetEmployeesBase(ISqlConnectionFactory sqlConnectionFactory)
        {
            _sqlConnectionFactory = sqlConnectionFactory;
        }

        /// <summary>
        /// sqlWhere is appended verbatim after the table name, so it must carry its own WHERE
        /// keyword, and null returns every staff row.
        /// </summary>
        protected IEnumerable<Employee> Execute(string sqlWhere = null, object sqlParams = null)
        {            
            var sqlQuery =
                @"SELECT StafCompId AS CompanyId
                         ,StafStaffID AS Id
                         ,StafAddrId as AddressId
                         ,StafContactId as ContactId
                         ,StafShortName AS ShortName
                         ,StafStaffNr AS PersonnelNumber
                         ,StafSignature AS Signature
                         ,StafPhone AS PhoneInternally
                         ,StafActive AS Active
                         ,Stafemail as Email
                    FROM Staff " +
                $"{sqlWhere}";

            // buffered: true loads all rows before the connection is disposed, so the lazy Select
            // can run after return. No address key is built when both ids are 0 or either is null,
            // while AddressId 0 with ContactId 5 still gets one.
            using (SqlConnection sqlConnection = _sqlConnectionFactory.GetOpenSqlConnection())
                return sqlConnection.Query(sqlQuery, sqlParams, buffered: true)
                    .Select(x => new Employee
                    { 
                        Key = new EmployeeKey{ CompanyId= x.CompanyId, Id= x.Id}
                        ,AddressKey = ((x.AddressId == 0 && x.ContactId == 0) 
                                        || x.AddressId == null || x.ContactId == null) 
                                        ?  null
                                        : AddressKeyDto.Create(x.AddressId, x.ContactId),
                        Active = x.Active,
                        PersonnelNumber = x.PersonnelNumber,
                        PhoneInternally= x.PhoneInternally,
                        ShortName = x.ShortName,
                        Signature = x.Signature,
                        Email = x.Email
                    });
        }        
    }
}
