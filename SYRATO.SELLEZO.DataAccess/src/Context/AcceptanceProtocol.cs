/*
 * Acceptance protocol entity with a key, creation time, description, and linked failed and
 * successful results.
 */
using System;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.DataAccess_.Context
{
    public class AcceptanceProtocol
    {
        /// <summary>
        /// Generated at construction, so a new instance has an Id before it is saved.
        /// </summary>
        public Guid Id { get; set; } = Guid.NewGuid();
        public DateTime Created { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Both collections start empty rather than null, so items can be added straight away.
        /// </summary>
        public virtual ICollection<FailedAcceptanceProtocol> FailedAcceptanceProtocols { get; set; } = new List<FailedAcceptanceProtocol>();
        public virtual ICollection<SuccessfulAcceptanceProtocol> SuccessfulAcceptanceProtocols { get; set; } = new List<SuccessfulAcceptanceProtocol>();
    }
}
