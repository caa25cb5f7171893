using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.VCS
{
    public class GetVcsCompanyDescriptionQuery : IQuery<VcsCompanyDescription>
    {
        public string Connectionstring { get; }

        public GetVcsCompanyDescriptionQuery(string connectionstring)
        {
            Connectionstring = connectionstring;
        }
    }
}
