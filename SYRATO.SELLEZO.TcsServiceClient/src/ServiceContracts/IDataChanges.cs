/*
 * WCF contract for changing employee data: creating an employee from a reference employee, which
 * returns a Guid, and setting a leave date for a reference employee id.
 */
using System;
using System.ServiceModel;
using SYRATO.TCS.StampService.SharedContracts.DataContracts;

namespace SYRATO.SELLEZO.TcsServiceClient.ServiceContracts
{
    [ServiceContract]
    public interface IDataChanges
    {
        [OperationContract]
        Guid CreateNewEmployeeFromReferenceEmployee(NewEmployeeWithReference newEmployeeWithReference);

        [OperationContract]
        void SetEmployeeLeave(Guid referenceEmployeeId, DateTime leave);
    }
}
