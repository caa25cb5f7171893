/*
 * Lists the SecurityUser rows whose SeUsDelFlag is 0 as VcsSecurityUserDto objects, passing each
 * stored name through EncryptOrDecrypt.Decrypt before returning it.
 */
using System.Collections.Generic;
using System.Data;
using Dapper;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.VCS;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server.ConnectionManager;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.CommonExtensions;
using System.Linq;
using SYRATO.Vb6Foundation.CommonFunctions_;
using System.Data.SqlClient;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler.VCS;

internal class GetVcsSecurityUserQueryHandler : IQueryHandler<GetVcsSecurityUserQuery, IReadOnlyList<VcsSecurityUserDto>>
{
    private readonly IConnectionInfoService _connectionInfoService;

    public GetVcsSecurityUserQueryHandler(IConnectionInfoService connectionInfoService)
    {
        _connectionInfoService = connectionInfoService;
    }

    public IReadOnlyList<VcsSecurityUserDto> Handle(GetVcsSecurityUserQuery query)
    {
        var connectionString = _connectionInfoService.GetDefaultConnectionString(9000);

        using (var connection = new SqlConnection(connectionString))
        {
            // The untyped Query returns dynamic rows whose Id and Name members come from the SQL
            // aliases, so a renamed alias fails only at run time; ToList runs the projection while
            // the connection is still inside the using block.
            var data = connection.Query("SELECT SeUsID as Id, SeUsName as Name  FROM SecurityUser WHERE SeUsDelFlag = 0")
                .Select(x => new VcsSecurityUserDto
                {
                    Id = x.Id,
                    Name = EncryptOrDecrypt.Decrypt(x.Name)
                }).ToList();

            return data;
        }
    }
}
