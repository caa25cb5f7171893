/*
 * Copies the license restriction of one source license, together with its License2User conditions,
 * onto every other license listed in the command. The source restriction is loaded with its
 * children. Every other restriction of the listed licenses is then deleted and saved. Finally a
 * fresh restriction per listed license is built from the source and inserted in a second save, so
 * the listed licenses end up with exactly the source's Restricted flag and conditions.
 */
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler
{
    public class ApplyLicenseRestrictionsForProductGroupCommandHandler : ICommandHandler<ApplyLicenseRestrictionsForProductGroupCommand>
    {
        private readonly IContextFactory _contextFactory;

        public ApplyLicenseRestrictionsForProductGroupCommandHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public void Handle(ApplyLicenseRestrictionsForProductGroupCommand command)
        {
            using (var dataContext = _contextFactory.CreateTrackingContext<SellezoContext>())
            {
                // First throws InvalidOperationException when the source license has no
                // restriction, and this happens before anything is deleted.
                var restriction = dataContext.LicenseRestriction.Include(x => x.License2User).First(x => x.LicenseId == command.LicenseId);
                // The source row is excluded by its Id, so naming the source license in LicenseIds
                // does not delete its own restriction.
                var licenseRestrictions = dataContext.LicenseRestriction.Where(x => command.LicenseIds.Contains(x.LicenseId) && x.Id != restriction.Id).ToArray();

                // This save commits the deletions on their own, so a failure in the later insert
                // save does not bring the removed restrictions back.
                dataContext.LicenseRestriction.RemoveRange(licenseRestrictions);
                dataContext.SaveChanges();

                var newRestrictions = new List<LicenseRestriction>();
                foreach (var licenseId in command.LicenseIds)
                {
                    // Skipping the source avoids giving it a second restriction; e.g. LicenseIds
                    // {A, B, C} with source B creates new restrictions for A and C only, while an
                    // id listed twice creates two.
                    if (licenseId != restriction.LicenseId)
                    {
                        var newLicenseRestriction = new LicenseRestriction
                        {
                            LicenseId = licenseId,
                            Restricted = restriction.Restricted
                        };

                        // Each condition is copied under a new Guid, and the child is tied to its
                        // new restriction both through the Id read here and through the navigation
                        // collection assigned below.
                        var license2Users = restriction.License2User.Select(x => new License2User
                        {
                            Condition = x.Condition,
                            Id = System.Guid.NewGuid(),
                            LicenseRestrictionReferenceId = newLicenseRestriction.Id
                        }).ToList();

                        newLicenseRestriction.License2User = license2Users;

                        newRestrictions.Add(newLicenseRestriction);
                    }
                }

                dataContext.LicenseRestriction.AddRange(newRestrictions);
                dataContext.SaveChanges();
            }
        }
    }
}
