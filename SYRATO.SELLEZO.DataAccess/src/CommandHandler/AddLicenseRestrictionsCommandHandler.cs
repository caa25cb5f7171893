/*
 * Stores the license restrictions carried by a command in two stages, each saved on its own.
 * Handle takes every license that has restrictions, keeps one flag from its first restriction, and
 * inserts a restriction row for each license id not already stored. A second pass finds the stored
 * row for each such license and inserts the condition rows it lacks. Both stages share one
 * tracking context created per call. The second stage depends on the first having saved, so that
 * newly added licenses are found.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using System;
using System.Collections.Generic;
using System.Linq;



namespace SYRATO.SELLEZO.DataAccess_.CommandHandler
{
    public class AddLicenseRestrictionsCommandHandler : ICommandHandler<AddLicenseRestrictionsCommand>
    {

        private readonly IContextFactory _contextFactory;
        public AddLicenseRestrictionsCommandHandler(IContextFactory contextFactory) 
        {
            _contextFactory = contextFactory;
        }
        public void Handle(AddLicenseRestrictionsCommand command)
        {
            using (var context = _contextFactory.CreateTrackingContext<SellezoContext>())
            {
                // Only the first restriction decides the flag, so restrictions [Restricted=true,
                // Restricted=false] give Restricted = true. Entries with null or empty
                // restrictions are dropped here.
                var restrictions = command
                    .LicensesWithRestrictions
                    .Where(y => y.Restrictions != null && y.Restrictions.Any())
                    .Select(x => new LicenseRestriction()
                    {
                        LicenseId = x.LicenseId,
                        Restricted = x.Restrictions?.FirstOrDefault() != null && x.Restrictions.First().Restricted
                    })
                    .ToList();
                
                // This must run before the condition pass, which only handles licenses whose
                // restriction row is already in the store.
                AddMissingLicenseRestrictions(context, restrictions);
                
                AddMissingLicense2User(context, command.LicensesWithRestrictions);
            }
        }

        private void AddMissingLicense2User(SellezoContext context, List<LicenseWithRestrictions> licensesWithRestrictions)
        {
            var existingLicenses = context.LicenseRestriction;

            foreach (var restriction in licensesWithRestrictions.Where(x => x.Restrictions != null && x.Restrictions.Any()))
            {
                // Licenses with no stored restriction row are skipped, so their conditions are not
                // recorded.
                if (existingLicenses.FirstOrDefault(x => x.LicenseId == restriction.LicenseId) != null)
                {
                    // Distinct uses the restriction objects' own equality, and each remaining one
                    // becomes a candidate row that points at the stored restriction id.
                    var addRights = restriction.Restrictions
                        .Distinct()
                        .Select(x => new License2User()
                        {
                            Id = Guid.NewGuid(),
                            Condition = x.Condition,
                            LicenseRestrictionReferenceId = existingLicenses.First(y => y.LicenseId == restriction.LicenseId).Id
                        })
                        .ToList();

                    // The left join keeps only candidates with no stored row that has the same
                    // condition and restriction id, so conditions already recorded for that
                    // restriction are not inserted again.
                    var missingRights = from a in addRights
                        join b in context.License2User
                            on new { a.Condition, a.LicenseRestrictionReferenceId }
                            equals new { b.Condition, b.LicenseRestrictionReferenceId } into fg
                        from fgi in fg.DefaultIfEmpty()
                        where fgi == null
                        select a;
                    
                    context.License2User.AddRange(missingRights);
                }
                
            }
            // One save commits the condition rows gathered across all licenses in the loop.
            context.SaveChanges();
        }


        private void AddMissingLicenseRestrictions(SellezoContext context, IEnumerable<LicenseRestriction>  licenseRestrictions)
        {
            var existingLicenses = context.LicenseRestriction;

            // Each incoming item is checked against stored restrictions by license id. Matching
            // ids are left alone, so an existing row's Restricted value is never updated.
            var newRestrictions = licenseRestrictions
                .Where(x => existingLicenses.FirstOrDefault(y => y.LicenseId == x.LicenseId) == null)
                .Select(x => new SYRATO.SELLEZO.DataAccess_.Context.LicenseRestriction()
                {
                    LicenseId = x.LicenseId,
                    Restricted = x.Restricted,
                    Id = Guid.NewGuid()
                })
                .ToList();

            // When there is nothing to insert, the method returns without saving.
            if (!newRestrictions.Any()) return;
            
            context.LicenseRestriction.AddRange(newRestrictions);
            context.SaveChanges();
        }
        
        
        /// <summary>
        /// Holds the per-license flag between the projection in Handle and the entity mapping. It
        /// shadows the context entity of the same name, which is why the entity type is fully
        /// qualified where it is created.
        /// </summary>
        private class LicenseRestriction
        {
            public int LicenseId { get; set; }
            public bool Restricted { get; set; }
        }
    }
}
