/*
 * Creates a user and returns its Id. The username must be unique; a duplicate raises
 * DuplicateNameException before anything is written. A JpsResourceKey is built only when the DTO
 * carries one. The password is stored as a hash, and RmaResourceId falls back to TcsUserId when it
 * is not supplied.
 */
using System;
using System.Data;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler;

public class AddUserCommandHandler : ICommandWithReturnValueHandler<AddUserCommand, Guid>
{
	private readonly IContextFactory _contextFactory;

	public AddUserCommandHandler(IContextFactory contextFactory)
	{
		_contextFactory = contextFactory;
	}

	public Guid Handle(AddUserCommand command)
	{
		var userDto = command.UserDto;
		using (var sellezoContext = _contextFactory.CreateTrackingContext<SellezoContext>())
		{
			// The check and the insert are separate statements, so uniqueness here holds only
			// within this handler's own check.
			if (sellezoContext.Users.FirstOrDefault(x => x.Username == userDto.Username) != null)
			{
				throw new DuplicateNameException($"Der Benutzer mit dem Benutzernamen '{userDto.Username}' existiert bereits.");
			}

			JpsResourceKey jpsResourceKey = null;
			if (userDto.JpsResourceKeyDto != null)
			{
				jpsResourceKey = new JpsResourceKey
				{
					ResourceId = userDto.JpsResourceKeyDto.ResourceId,
					CompanyId = userDto.JpsResourceKeyDto.CompanyId,
				};
			}

			var user = new User
			{
				LastName = userDto.LastName,
				PreName = userDto.PreName,
				Salutation = userDto.Salutation,
				VcsUserId = userDto.VcsUserId,
				TcsUserId = userDto.TcsUserId,
				Username = userDto.Username,
				Password = command.CustomHash ?? BCrypt.Net.BCrypt.HashPassword(userDto.Password, 12),
				Language = userDto.UserLanguage,
				JpsResourceKey = jpsResourceKey,
				RmaResourceId = userDto.RmaResourceId != null && userDto.RmaResourceId != Guid.Empty ? userDto.RmaResourceId : userDto.TcsUserId,
				IsSellezoAdmin = userDto.IsSellezoAdmin
			};

			sellezoContext.Users.Add(user);
			sellezoContext.SaveChanges();
			// Read after SaveChanges so that the Id of the saved user is returned.
			return user.Id;
		}
	}
}
