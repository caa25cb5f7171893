/*
 * Holds a named release-level entry with an active flag and a generated Id, and it has no
 * data-contract attributes.
 */
using System;

namespace SYRATO.LicensingContracts_
{
    public class ReleaseFragment
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public ReleaseLevel ReleaseLevel { get; set; }

        public string Name { get; set; }

        public bool Active { get; set; }

    }
}
