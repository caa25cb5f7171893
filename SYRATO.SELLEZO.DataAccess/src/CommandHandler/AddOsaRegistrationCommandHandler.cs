/*
 * Inserts a new OsaRegistration row from the command's City, Name, Osa, Postal and Street values.
 * It does not look for an existing registration first. The row is saved right after it is added.
 */
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler;

public class AddOsaRegistrationCommandHandler : ICommandHandler<AddOsaRegistrationCommand>
{
	private readonly IContextFactory _contextFactory;

	public AddOsaRegistrationCommandHandler(IContextFactory contextFactory)
	{
		_contextFactory = contextFactory;
	}

	public void Handle(AddOsaRegistrationCommand command)
	{
		using (var sellezoContext = _contextFactory.CreateTrackingContext<SellezoContext>())
		{
			sellezoContext.OsaRegistration.Add(
				new OsaRegistration()
				{
					City = command.OsaRegistration.City,
					Name = command.OsaRegistration.Name,
					Osa = command.OsaRegistration.Osa,
					Postal = command.OsaRegistration.Postal,
					Street = command.OsaRegistration.Street,
				});
			sellezoContext.SaveChanges();
		}
	}
}
