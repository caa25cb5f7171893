using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.DatabaseTools
{
   /// <summary>
   /// Query answered with a bool; it carries only the connection string the handler should use.
   /// </summary>
   public class IsCashTerminalResetNeededQuery : IQuery<bool>
   {
       public IsCashTerminalResetNeededQuery(string connectionString)
       {
           ConnectionString = connectionString;
       }
       public string ConnectionString { get; }
   }
}
