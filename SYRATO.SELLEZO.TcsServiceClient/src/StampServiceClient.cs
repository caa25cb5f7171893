/*
 * Forwards each stamp service operation to the remote service over a fresh channel. One
 * ChannelFactory<IStampService>, built lazily through ChannelFactoryBuilder on first use, creates
 * a new channel for every call. ChannelHelper.Execute runs the call and then closes or aborts that
 * channel. Because the container registers this class as a singleton, the cached factory and the
 * endpoint lookup or discovery done to build it are shared across the container's lifetime.
 */
using System.Collections.Generic;
using SYRATO.SELLEZO.TcsServiceClient.ServiceContracts;
using SYRATO.TCS.StampService.SharedContracts.DataContracts;
using SYRATO.TCS.StampService.SharedContracts.DataContracts.DataExport;
using System;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Discovery;
using Common.Logging;
using System.ServiceModel.Security;
using Common.Logging.Configuration;

namespace SYRATO.SELLEZO.TcsServiceClient
{
    public class StampServiceClient : IStampService, IDataExport, IDataChanges
    {
        private readonly ChannelFactoryBuilder _channelFactoryBuilder;
        /// <summary>
        /// Stays null until the first call, after which every operation reuses it; if building
        /// throws, the field stays null and the next call tries again.
        /// </summary>
        private ChannelFactory<IStampService> _authServiceChannelFactory;

        public StampServiceClient(ChannelFactoryBuilder channelFactoryBuilder)
        {
            _channelFactoryBuilder = channelFactoryBuilder;
        }

        private ChannelFactory<IStampService> AuthServiceChannelFactory => 
            _authServiceChannelFactory
                ?? (_authServiceChannelFactory = _channelFactoryBuilder.GetTcpFactory<IStampService>());

        #region IDataExport Members

        public IEnumerable<TcsUserDto> ExportActiveUserAccounts()
        {
            // The channel is closed before this method returns, so the caller receives results
            // that were already deserialized when the call completed.
            return AuthServiceChannelFactory.CreateChannel().Execute(channel => channel.ExportActiveUserAccounts());
        }

        public IEnumerable<TcsUserDto> ExportActiveFullUserAccounts()
        {
            return AuthServiceChannelFactory.CreateChannel().Execute(channel => channel.ExportActiveFullUserAccounts());
        }
        #endregion

        #region IDataChanges Members

        public Guid CreateNewEmployeeFromReferenceEmployee(NewEmployeeWithReference newEmployeeWithReference)
        {
            return AuthServiceChannelFactory
                .CreateChannel()
                .Execute(channel => channel.CreateNewEmployeeFromReferenceEmployee(newEmployeeWithReference));    
        }

        /// <summary>
        /// Uses the Action overload of Execute because the operation returns nothing; the channel
        /// is still closed or aborted after the call.
        /// </summary>
        public void SetEmployeeLeave(Guid referenceEmployeeId, DateTime leave)
        {
            AuthServiceChannelFactory
                .CreateChannel()
                .Execute(channel => {
                    channel.SetEmployeeLeave(referenceEmployeeId, leave);
                });    
        }
        #endregion
    }
}
