/*
 * Reads and changes the product-to-user license assignments by passing query and command objects
 * to the injected CQRS processors. It keeps no state of its own, so every call goes straight to
 * whatever backs those processors.
 */
namespace SYRATO.LicenseServer_
{
  using System;
  using System.Collections.Generic;
  using SYRATO.LicenseServer_.Abstractions;
  using SYRATO.LicensingContracts_;
  using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
  using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
  using SYRATO.SELLEZO.OperationContracts_.CQRS;

  internal class LicenseAssignmentStore : ILicenseAssignmentStore
  {
    private readonly ICommandProcessor _commandProcessor;
    private readonly IQueryProcessor _queryProcessor;

    public LicenseAssignmentStore(ICommandProcessor commandProcessor, IQueryProcessor queryProcessor)
    {
      this._commandProcessor = commandProcessor;
      this._queryProcessor = queryProcessor;
    }

    public IEnumerable<LicenseAssignmentDto> GetLicenseAssignments()
    {
      return this._queryProcessor.Process<IEnumerable<LicenseAssignmentDto>>(new LicenseAssignmentsQuery());
    }

    /// <summary>
    /// An assignment is identified by its product id and user id together. Remove takes the same
    /// pair, while RemoveAll drops every product for one user.
    /// </summary>
    public void Add(int productId, Guid userId)
    {
      this._commandProcessor.Process(new AddLicenseAssignmentCommand(productId, userId));
    }

    public void Remove(int productId, Guid userId)
    {
      this._commandProcessor.Process(new RemoveLicenseAssignmentCommand(productId, userId));
    }

    public void RemoveAll(Guid userId)
    {
      this._commandProcessor.Process(new RemoveAllLicenseAssignmentsCommand(userId));
    }

    public void Clear()
    {
      this._commandProcessor.Process(new ClearLicenseAssignmentsCommand());
    }
  }
}
