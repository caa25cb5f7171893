/*
 * Deletes one client, found by machine name, together with its dependent data: software used by no
 * other client, hardware, task event records, network data and security data. Every removal is
 * only marked in the tracking context, dependents before the client, and one SaveChanges writes
 * them all.
 */
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using System.Data.Entity;
using System.Data.Entity.Core;
using System.Linq;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler
{
    public class DeleteClientCommandHandler : ICommandHandler<DeleteClientCommand>
    {
        private readonly IContextFactory _contextFactory;

        public DeleteClientCommandHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public void Handle(DeleteClientCommand command)
        {
            using (var dataContext = _contextFactory.CreateTrackingContext<SellezoContext>())
            {
                // The Network and Security trees are eager-loaded, while Software, Hardware and
                // TaskEventRecords are reached below through navigation properties without an
                // Include.
                var client = dataContext.Clients
                    .Include(x => x.Network)
                    .Include(x => x.Network.NetworkList)
                    .Include(x => x.Security)
                    .Include(x => x.Security.ThirdPartyFirewalls)
                    .Include(x => x.Security.AntivirusSoftware)
                    .FirstOrDefault(c => c.MachineName == command.MachineName);

                // If several clients share the machine name, FirstOrDefault picks one and only
                // that one is deleted; no match raises ObjectNotFoundException before anything is
                // marked.
                if (client == null)
                {
                    throw new ObjectNotFoundException($"Es konnte kein Client mit dem Namen '{command.MachineName}' gefunden werden.");
                }

                // Dependent rows are removed before the client itself. Software rows are shared
                // with other clients, so only the rows no other client uses are removed.
                dataContext.Software.RemoveRange(client.Software.Where(x => x.Clients.Count == 1).ToList());
                // Hardware, Network and Security are optional and checked for null; e.g. a client
                // without a Network row skips both network removals.
                if (client.Hardware != null)
                    dataContext.Hardware.Remove(client.Hardware);
                dataContext.TaskEventRecords.RemoveRange(client.TaskEventRecords);
                
                if (client.Network != null)
                {
                    // The NetworkInfos entries go before their Network, just as the antivirus and
                    // firewall entries go before their Security row below.
                    dataContext.NetworkInfos.RemoveRange(client.Network.NetworkList);
                    dataContext.Networks.Remove(client.Network);
                }

                if (client.Security != null)
                {
                    dataContext.AntivirusSoftwares.RemoveRange(client.Security.AntivirusSoftware);
                    dataContext.Firewalls.RemoveRange(client.Security.ThirdPartyFirewalls);
                    dataContext.Securities.Remove(client.Security);
                }
                
                dataContext.Clients.Remove(client);
                // One save commits all removals together, so if it fails none of them is applied.
                dataContext.SaveChanges();
            }
        }
    }
}
