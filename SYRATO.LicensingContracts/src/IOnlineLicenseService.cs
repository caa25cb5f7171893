using System.ServiceModel;

namespace SYRATO.LicensingContracts_
{
    /// <summary>
    /// Service contract for the online license service.
    /// New functionality should be added in one of the specialized interfaces or myabe in a new interface that implements 
    /// another specialized interface depending on what processes use the required service. In any case the new interface 
    /// has to be added to <see cref="IOnlineLicenseService"/>.
    /// </summary>
    [ServiceContract]
    public interface IOnlineLicenseService : IOnlineLicenseServiceSyrato, IOnlineLicenseServiceSellezo, IOnlineLicenseServiceSync
    {
        #region for MWS Timer job
        /// <summary>
        /// These members carry no OperationContract here, so WCF does not expose them through this
        /// contract.
        /// </summary>
        void DeleteClientsWhereLastRefreshGreaterThanThreeMonths();
        void DeleteInstallReportsWhereReportDateGreaterThanSixMonths();
        void AdaptiveIndexDefrag();
        /// <summary>
        /// IOnlineLicenseServiceSyrato declares the same four methods, so implementations need
        /// only one body for each.
        /// </summary>
        void DeleteCustomerSystemConfigurationWhereCreateDateGreaterThanSixMonths();
        #endregion
    }
}
