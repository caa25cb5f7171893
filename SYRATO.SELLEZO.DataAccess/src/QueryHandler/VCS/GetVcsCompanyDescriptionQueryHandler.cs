/*
 * Builds a VcsCompanyDescription from the database named by the query's own connection string,
 * using two connections in turn: one reads a comma-joined company name and address, the other an
 * OSA ID guid. An empty connection string returns null, while any failure on the way returns an
 * object with empty strings and Guid.Empty.
 */
using System;
using Dapper;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.VCS;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System.Data.SqlClient;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler.VCS;

public class GetVcsCompanyDescriptionQueryHandler : IQueryHandler<GetVcsCompanyDescriptionQuery, VcsCompanyDescription>
{
    public VcsCompanyDescription Handle(GetVcsCompanyDescriptionQuery query)
    {
        if (string.IsNullOrEmpty(query.Connectionstring))
        {
            return null;
        }

        try
        {
            string companyDescription1;
            using (var connection = new SqlConnection(query.Connectionstring))
            {
                // Description, street, postal code and city are joined with commas in this order
                // and split again below; ExecuteScalar takes the first column of the first row if
                // the join matches several.
                const string sqlSelectCompanyDescription1 =
                    "SELECT Company.CompDescription1 " +
                    "+ ',' + Adress.AdreStrasse " +
                    "+ ',' + Adress.AdrePlz " +
                    "+ ',' + Adress.AdreOrt as CompanyDescription " +
                    "FROM Company " +
                    "INNER JOIN Adress ON Company.CompAddrID = Adress.AdreAddrId " +
                    "INNER JOIN Ansprechpartner ON Adress.AdreAddrId = Ansprechpartner.AnspAddrId " +
                    "WHERE (Ansprechpartner.AnspContactID = -10) " +
                    "AND (Ansprechpartner.AnspDied = 0)";

                companyDescription1 = connection.ExecuteScalar<string>(sqlSelectCompanyDescription1);
            }

            // A null scalar makes this throw, and fewer than four parts makes the indexing below
            // throw; both land in the catch.
            var fediorData = companyDescription1.Split(',');

            var osaId = Guid.Empty;
            using (var connection = new SqlConnection(query.Connectionstring))
            {
                const string smCompanySql = "SELECT Appatextvalue as OsaId FROM ApplicationParameters WHERE ApPaApplicationID = 1 AND ApPaParameterID = 141";
                var osaResult = connection.ExecuteScalar<string>(smCompanySql);
                // A missing or empty text value leaves OsaId as Guid.Empty, whereas a non-guid
                // string throws from Guid.Parse and discards the address already read.
                if (!string.IsNullOrEmpty(osaResult))
                {
                    osaId = Guid.Parse(osaResult);
                }
            }

            return new VcsCompanyDescription
            {
                CompanyDescription = fediorData[0],
                Street = fediorData[1],
                PostalCode = fediorData[2],
                City = fediorData[3],
                OsaId = osaId
            };
        }
        catch (Exception)
        {
            return new VcsCompanyDescription { City = string.Empty, PostalCode = string.Empty, CompanyDescription = string.Empty, Street = string.Empty, OsaId = Guid.Empty };
        }
    }
}
