/*
 * Copies the editable fields of a UserDto onto the stored user. The JpsResourceKey link is either
 * replaced or cleared, and RmaResourceId falls back to TcsUserId when no RMA id is given. A
 * missing user throws ObjectNotFoundException before any field is touched. Everything is written
 * by one SaveChanges.
 */
using System;
using System.Data.Entity.Core;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler
{
    public class UpdateUserCommandHandler : ICommandHandler<UpdateUserCommand>
    {
        private readonly IContextFactory _contextFactory;

        public UpdateUserCommandHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public void Handle(UpdateUserCommand command)
        {
            var userDto = command.UserDto;

            using (var context = _contextFactory.CreateTrackingContext<SellezoContext>())
            {
                // When the DTO carries a key, a new JpsResourceKey entity with a fresh Guid is
                // built every time. An existing key entity is not reused or edited.
                JpsResourceKey jpsResourceKeyEntry = null;
                if (userDto.JpsResourceKeyDto != null)
                {
                    jpsResourceKeyEntry = new JpsResourceKey
                    {
                        Id = Guid.NewGuid(),
                        ResourceId = userDto.JpsResourceKeyDto.ResourceId,
                        CompanyId = userDto.JpsResourceKeyDto.CompanyId
                    };
                }

                var user = context.Users.FirstOrDefault(x => x.Id == userDto.Id);
                if (user == null)
                {
                    throw new ObjectNotFoundException($"Der Benutzer mit der ID '{userDto.Id}' existiert nicht.");
                }

                user.LastName = userDto.LastName;
                user.PreName = userDto.PreName;
                user.Salutation = userDto.Salutation;
                user.VcsUserId = userDto.VcsUserId;
                user.TcsUserId = userDto.TcsUserId;
                user.Username = userDto.Username;
                user.Language = userDto.UserLanguage;
                // A null DTO key clears both the foreign-key property JspResourceId and the
                // navigation property, so the link is removed in both places.
                if (jpsResourceKeyEntry == null)
                {
                    user.JspResourceId = null;
                    user.JpsResourceKey = null;
                }
                else
                {
                    user.JpsResourceKey = jpsResourceKeyEntry;
                }
                // Null or Guid.Empty counts as "no RMA id". For example, RmaResourceId =
                // Guid.Empty and TcsUserId = X stores X, while any other RmaResourceId is kept as
                // given.
                user.RmaResourceId = userDto.RmaResourceId != null && userDto.RmaResourceId != Guid.Empty ? userDto.RmaResourceId : userDto.TcsUserId;
                user.IsSellezoAdmin = userDto.IsSellezoAdmin;

                context.SaveChanges();
            }
        }
    }
}
