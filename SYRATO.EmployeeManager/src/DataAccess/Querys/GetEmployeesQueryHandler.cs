/*
 * Reads one company's staff rows from the Staff table and maps each to an Employee. When only
 * job-responsible staff are requested, it first reads the database version for app ID 9000 and
 * applies that filter only if the version is at least 552. The active-only filter is appended on
 * its own. Rows are read dynamically through Dapper and projected, with the address key left null
 * when the ids are missing or both zero.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using SYRATO.CQRS.Query;
using SYRATO.EmployeeManager.Contracts.Internals.DataContracts;
using SYRATO.EmployeeManager.Contracts.Internals.Querys;
using SYRATO.EmployeeManager.DataAccess.Components;

namespace SYRATO.EmployeeManager.DataAccess.Querys
{
    internal class GetEmployeesQueryHandler : IQueryHandler<GetEmployeesQuery, List<Employee>>
    {
        private readonly ISqlConnectionFactory _sqlConnectionFactory;

        public GetEmployeesQueryHandler(ISqlConnectionFactory sqlConnectionFactory)
        {
            _sqlConnectionFactory = sqlConnectionFactory;
        }

        public List<Employee> Execute(GetEmployeesQuery query)
        {
            // The projection is materialized with ToList inside this block, so all rows are read
            // before the connection is disposed.
            using (var sqlConnection = _sqlConnectionFactory.GetOpenSqlConnection())
            {
                var onlyJobResponsible = false;

                if (query.OnlyJobResponsible)
                {
                    const string query1 = "SELECT DBVersion.DbVeVersion from DBVersion where DbVeAppID = 9000";
                    // With no version row, FirstOrDefault yields 0, so the filter is skipped;
                    // version 551 also gives false.
                    onlyJobResponsible = (sqlConnection.Query<int>(query1)).FirstOrDefault() >= 552;
                }

                var query2 = "SELECT  StafShortName AS ShortName, StafStaffNr AS PersonnelNumber, StafSignature AS Signature, StafPhone AS PhoneInternally, " + 
                             "StafActive AS Active, StafStaffID AS Id, StafCompId AS CompanyId, Stafemail as Email, StafAddrId as AddressId, StafContactId as ContactId " +
                             "FROM Staff " +
                             "WHERE StafStaffID > 0 " +
                             "AND StafCompId = @CompId ";
                // Only fixed fragments are concatenated, and each starts with a space to keep the
                // SQL valid. The company id stays a parameter.
                query2 += query.OnlyActive ? " AND StafActive <> 0 " : string.Empty;
                query2 += onlyJobResponsible ? " AND StafNoResponsibleForJob = 0 " : string.Empty;
                
                return sqlConnection.Query(query2, new {CompId = query.CompanyKey.Id}).Select(x => new Employee
                {
                    Key = new EmployeeKey
                    {
                        CompanyId = x.CompanyId,
                        Id = x.Id
                    },
                    AddressKey = x.AddressId == 0 && x.ContactId == 0 || x.AddressId == null || x.ContactId == null
                        ? null
                        : AddressKeyDto.Create(x.AddressId, x.ContactId),
                    Active = x.Active,
                    PersonnelNumber = x.PersonnelNumber,
                    PhoneInternally = x.PhoneInternally,
                    ShortName = x.ShortName,
                    Signature = x.Signature,
                    Email = x.Email
                }).ToList();
            }
        }
    }
}
