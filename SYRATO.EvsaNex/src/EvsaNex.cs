/*
 * Exposes the machine fingerprint and loads the site id and description through the query
 * processor on first read. Each value is cached in a field until ResetEvsaNexCache clears it.
 * CreateVcsGuid fills the id cache directly, and first sends a command when no id is stored yet.
 */
using System;
using SYRATO.ModuleLoader_;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.OperationContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SimpleInjector;
using System.ComponentModel.Composition;

namespace SYRATO.EvsaNex_
{
    /// <summary>
    /// Caches the site id and description per instance, so every consumer shares them until
    /// ResetEvsaNexCache.
    /// </summary>
    public class EvsaNex : IEvsaNex
    {
        private readonly IQueryProcessor _queryProcessor;
        private readonly ICommandProcessor _commandProcessor;
        /// <summary>
        /// Guid.Empty marks a value that is not loaded yet, so a lookup that yields Empty is run
        /// again on the next read.
        /// </summary>
        private Guid _osaId = Guid.Empty;
        private string _description = string.Empty;

        public EvsaNex(IQueryProcessor queryProcessor, ICommandProcessor commandProcessor)
        {
            _queryProcessor = queryProcessor;
            _commandProcessor = commandProcessor;
        }

        public string SellezoId => Machine.FingerPrint;

        public string GeneratedSellezoId => Machine.GeneratedFingerPrint;

        public Guid OsaId
        {
            get
            {
                if (_osaId != Guid.Empty) return _osaId;

                var guid = _queryProcessor.Process(new GetOsaIdQuery());
                if (guid == Guid.Empty)
                    guid = _queryProcessor.Process(new GetOsaRegistrationQuery()).Osa;

                return _osaId = guid;
            }
        }

        public string GetDescription
        {
            get
            {
                // An empty string means not loaded, so a query that returns an empty description
                // is run again on every read.
                if (_description != string.Empty) return _description;

                var description = _queryProcessor.Process(new GetDescriptionQuery());
                if (description == null)
                {
                    var osa = _queryProcessor.Process(new GetOsaRegistrationQuery());
                    // When no description is stored, it is built from the registration, so name A,
                    // street B, postal 1 and city C give "A, B, 1, C".
                    description = string.Join(", ", osa.Name, osa.Street, osa.Postal, osa.City);
                }

                return _description = description;
            }
        }

        public void ResetEvsaNexCache()
        {
            _description = string.Empty;
            _osaId = Guid.Empty;
        }

        public void CreateVcsGuid()
        {
            var guid = _queryProcessor.Process(new GetOsaIdQuery());
            // The registration id is sent with CreateVcsGuidCommand only when no id is stored;
            // otherwise the stored id is just cached.
            if (guid == Guid.Empty)
            {
                guid = _queryProcessor.Process(new GetOsaRegistrationQuery()).Osa;
                _commandProcessor.Process(new CreateVcsGuidCommand(guid));
            }

            _osaId = guid;
        }
    }
}
