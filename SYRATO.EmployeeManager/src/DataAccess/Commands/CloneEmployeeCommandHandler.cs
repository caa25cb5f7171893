/*
 * Creates a copy of an existing employee in the database and returns the new employee's key.
 * Execute first does its reads: which optional Staff columns exist, the source Staff row and the
 * source's Staff2StaffGroups rows. Each read uses its own short-lived connection. It then draws
 * new record numbers and, in a single transaction on one open connection, inserts the Staff row,
 * the StaffFreifelder row and one Staff2StaffGroups row per source group. Values come partly from
 * the source row and partly from the command's clone parameters.
 */
using Dapper;
using SYRATO.CQRS.Command;
using SYRATO.EmployeeManager.Contracts.DataContracts;
using SYRATO.EmployeeManager.Contracts.Internals.Commands;
using SYRATO.EmployeeManager.Contracts.Internals.DataContracts;
using SYRATO.EmployeeManager.DataAccess.Components;
using SYRATO.Vb6Foundation.DataContracts.GetNextNumbers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using static SYRATO.Vb6Foundation.CommonFunctions_.ClassExtensions.StringExtensions;
using static SYRATO.Vb6Foundation.DatabaseFunctions_.AdoConnectionStringFunctions;
using static SYRATO.Vb6Foundation.DatabaseFunctions_.GetNextNumbers;
using EmployeeKey = SYRATO.EmployeeManager.Contracts.Internals.DataContracts.EmployeeKey;

namespace SYRATO.EmployeeManager.DataAccess.Commands 
{
    /// <summary>
    /// Configurate the DI-Container with <see cref="SYRATO.CQRS.ContainerExtensions.ContainerOptions.ContainerOptions.SingleCommandHandlerInjections"/> for injecting the instance per request.
    /// </summary>
    internal class CloneEmployeeCommandHandler : ICommandHandler<CloneEmployeeCommand, EmployeeKey>
    {
        /// <summary>
        /// Provides a new open connection for each read and for the insert transaction.
        /// </summary>
        private readonly ISqlConnectionFactory _sqlConnectionFactory;
        /// <summary>
        /// Only its ConnectionString is used, converted to ADO form for every GetNextNumber call.
        /// </summary>
        private readonly DataAccessConfigurationSql _dataAccessConfigurationSql;

        public CloneEmployeeCommandHandler(
            ISqlConnectionFactory sqlConnectionFactory,
            DataAccessConfigurationSql dataAccessConfigurationSql)
        {
            _sqlConnectionFactory = sqlConnectionFactory;
            _dataAccessConfigurationSql = dataAccessConfigurationSql;
        }

        /// <exception cref="System.Exception"></exception>
        public EmployeeKey Execute(CloneEmployeeCommand command)
        {
            // Both schema checks run before any insert, so the chosen INSERT statement only names
            // columns the Staff table actually has.
            var fieldExists_StafNoResponsibleForJob = FieldExists("StafNoResponsibleForJob");
            var fieldExists_StafTCSEmployeeGUI = FieldExists("StafTCSEmployeeGUI");

            // A missing source row aborts the clone before any number is drawn or any row is
            // written.
            var sourceEmployee = GetSourceEmployee(command.CloneParams.SourceEmployeeId)
                ?? throw new Exception($"Konnte SourceEmployee [{command.CloneParams.SourceEmployeeId}] nicht in der Datenbank finden.");

            // Read before the transaction starts; an empty list simply means no group rows get
            // inserted later.
            var sourceStaff2StaffGroups = GetSourceStaff2StaffGroups(command.CloneParams.SourceEmployeeId);


            var getNextNumberParamsStaff = new GetNextNumberParams(
                ConvertToAdoConnectionString(_dataAccessConfigurationSql.ConnectionString),
                "Staff",
                "RecordID");

            // The Minimum of the returned range is used as the RecordID of the new Staff row.
            var newStaffRecordId = GetNextNumber(getNextNumberParamsStaff).Minimum;



            var getNextNumberParamsStaffFreifelder = new GetNextNumberParams(
                ConvertToAdoConnectionString(_dataAccessConfigurationSql.ConnectionString),
                "StaffFreifelder",
                "RecordID");

            // Drawn separately from the Staff RecordID because StaffFreifelder has its own
            // RecordID sequence.
            var newStaffFreifelderRecordId = GetNextNumber(getNextNumberParamsStaffFreifelder).Minimum;

            var newEmployeeId = command.CloneParams.CloneEmployeeId;

            // A caller-supplied id is kept when positive; zero or negative draws the next
            // StafStaffID, e.g. CloneEmployeeId 1234 stays 1234 and 0 becomes the next number.
            if (newEmployeeId <= 0)
            {
                var getNextNumberParams = new GetNextNumberParams(
                    ConvertToAdoConnectionString(_dataAccessConfigurationSql.ConnectionString),
                    "Staff",
                    "StafStaffID");

                newEmployeeId = GetNextNumber(getNextNumberParams).Minimum;
            }

            // A blank or null username falls back to "CloneEmployeeCommand"; otherwise it is cut
            // to 50 characters, so a 60-character name keeps its first 50.
            var username = string.IsNullOrWhiteSpace(command.CloneParams.Username) ? nameof(CloneEmployeeCommand) : command.CloneParams.Username.Left(50);

            // Insert into Staff
            // Insert into StaffFreifelder
            using (var sqlConnection = _sqlConnectionFactory.GetOpenSqlConnection())
            {
                // Every insert below passes this transaction, so nothing is committed unless all
                // steps reach Commit; an exception leaves it uncommitted when the connection is
                // disposed.
                var transaction = sqlConnection.BeginTransaction();
                // This one parameter set serves both the Staff and the StaffFreifelder insert;
                // recordId and recordId2 keep their RecordIDs apart.
                var param = new DynamicParameters();
                param.Add("staffId", newEmployeeId);
                param.Add("compId", sourceEmployee.StafCompId);
                // The ?. keeps a null value null instead of calling Left on it; non-null text is
                // cut to 50 characters.
                param.Add("name", command.CloneParams.DisplayName?.Left(50));
                param.Add("persNo", command.CloneParams.PersonnelNumber?.Left(50));
                param.Add("function", sourceEmployee.StafStaffFunction);
                param.Add("area", sourceEmployee.StafStaffArea);
                param.Add("section", sourceEmployee.StafSection);
                // The clone is always created active, whatever the source's state.
                param.Add("activ", true);
                param.Add("phone", command.CloneParams.Phone?.Left(50));
                param.Add("mDate", DateTime.Now);
                param.Add("user", username);

                param.Add("recordId", newStaffRecordId);

                param.Add("mail", command.CloneParams.Email?.Left(50));
                param.Add("read", sourceEmployee.StafCalRightsRead);
                param.Add("write", sourceEmployee.StafCalRightsWrite);
                param.Add("tcsRef", command.CloneParams.LinkToTcsEmployee);

                // Added even when the column is missing; only the statement variants that use it
                // reference it.
                param.Add("noResp", sourceEmployee.StafNoResponsibleForJob);

                param.Add("recordId2", newStaffFreifelderRecordId);

                string sqlCommand = string.Empty;

                // The four checks cover every combination of the two column flags, so exactly one
                // statement is chosen.
                if (fieldExists_StafNoResponsibleForJob && fieldExists_StafTCSEmployeeGUI)
                    sqlCommand = ResourceAccess.GetSqlCommand("InsertStaffComplet");

                if ((!fieldExists_StafNoResponsibleForJob) && fieldExists_StafTCSEmployeeGUI)
                    sqlCommand = ResourceAccess.GetSqlCommand("InsertStaffTcs");

                if (fieldExists_StafNoResponsibleForJob && (!fieldExists_StafTCSEmployeeGUI))
                    sqlCommand = ResourceAccess.GetSqlCommand("InsertStaffNoResp");

                if ((!fieldExists_StafNoResponsibleForJob) && (!fieldExists_StafTCSEmployeeGUI))
                    sqlCommand = ResourceAccess.GetSqlCommand("InsertStaffPure");

                // Execute returns the affected row count; zero rows means the insert did not take
                // effect and the clone is aborted.
                if (sqlConnection.Execute(sqlCommand, param: param, transaction: transaction) == 0)
                    throw new DataException($"Konnte Datensatz in Tabelle Staff nicht anlegen.");

                sqlCommand = ResourceAccess.GetSqlCommand("InsertStaffFreifelder");

                if (sqlConnection.Execute(sqlCommand, param: param, transaction: transaction) == 0)
                    throw new DataException($"Konnte Datensatz in Tabelle StaffFreifelder nicht anlegen.");


                // Loaded once and reused for every group row in the loop.
                sqlCommand = ResourceAccess.GetSqlCommand("InsertStaff2StaffGroups");

                var getNextNumberParamsStaff2StaffGroups = new GetNextNumberParams(
                    ConvertToAdoConnectionString(_dataAccessConfigurationSql.ConnectionString),
                    "Staff2StaffGroups",
                    "RecordID");

                // Each source membership is copied with the new staff id, the current time and the
                // clone's username; group, presence and active flag come from the source.
                foreach (var staff2StaffGroupsDb in sourceStaff2StaffGroups)
                {
                    // One number is drawn per row, so three source groups consume three
                    // consecutive draws.
                    var newStaff2StaffGroupsRecordId = GetNextNumber(getNextNumberParamsStaff2StaffGroups).Minimum;

                    var parameters = new
                    {
                        groupId = staff2StaffGroupsDb.StStGroupID,
                        staff = newEmployeeId,
                        presence = staff2StaffGroupsDb.StStPresence,
                        active = staff2StaffGroupsDb.StStActive,
                        mDate = DateTime.Now,
                        user = username,
                        recordId = newStaff2StaffGroupsRecordId
                    };

                    sqlConnection.Execute(
                        sqlCommand,
                        param: parameters,
                        transaction: transaction);
                }

                transaction.Commit();

                // The clone keeps the source's company, so the key pairs the source StafCompId
                // with the new staff id.
                return new EmployeeKey
                {
                    CompanyId = sourceEmployee.StafCompId,
                    Id = newEmployeeId
                };
            }
        }

        /// <summary>
        /// Looks up the column in INFORMATION_SCHEMA.COLUMNS for the Staff table; any returned row
        /// means the column exists, and no row gives false.
        /// </summary>
        private bool FieldExists(string fieldName)
        {
            string query = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE table_name = 'Staff' AND column_name = @fieldName";

            using (var sqlConnection = _sqlConnectionFactory.GetOpenSqlConnection())
            {
                dynamic result = sqlConnection.QueryFirstOrDefault<object>(query, new { fieldName });

                return result != null;
            }       
        }

        /// <exception cref="System.Exception"></exception>
        private StaffDb GetSourceEmployee(int id)
        {
            // QueryFirstOrDefault yields null when no Staff row has this StafStaffID, and Execute
            // turns that null into an exception.
            using (var sqlConnection = _sqlConnectionFactory.GetOpenSqlConnection())
            {
                var param = new DynamicParameters();
                param.Add("id", id);

                var selectQuery = @"SELECT * FROM Staff WHERE StafStaffID = @id";

                return sqlConnection.QueryFirstOrDefault<StaffDb>(
                    selectQuery,
                    param: param);
            }
        }
        /// <exception cref="System.Exception"></exception>
        private List<Staff2StaffGroupsDb> GetSourceStaff2StaffGroups(int id)
        {
            using (var sqlConnection = _sqlConnectionFactory.GetOpenSqlConnection())
            {
                var param = new DynamicParameters();
                param.Add("id", id);

                // Only the three columns copied into the clone are read; no matching rows gives an
                // empty list.
                var selectQuery = @"SELECT StStGroupID, StStPresence, StStActive FROM Staff2StaffGroups WHERE StStStaffID = @id";

                return sqlConnection.Query<Staff2StaffGroupsDb>(
                    selectQuery,
                    param: param).ToList();
            }
        }

        /// <summary>
        /// Holds the subset of Staff columns the clone copies; area and section are nullable ints
        /// so NULL values map without error.
        /// </summary>
        class StaffDb
        {
            public int StafCompId { get; set; }
            public int StafStaffID { get; set; }
            public int StafStaffFunction { get; set; }
            public int? StafStaffArea { get; set; }
            public int? StafSection { get; set; }
            public string StafCalRightsRead { get; set; }
            public string StafCalRightsWrite { get; set; }
            public bool StafNoResponsibleForJob { get; set; }
        }

        /// <summary>
        /// Holds the per-group values copied onto each new membership row.
        /// </summary>
        class Staff2StaffGroupsDb
        {
            public int StStGroupID { get; set; }

            public int StStPresence { get; set; }

            public bool StStActive { get; set; }
        }
    }
    
}
