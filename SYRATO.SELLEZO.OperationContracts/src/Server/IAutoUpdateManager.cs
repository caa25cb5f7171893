using System;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.OperationContracts_.Server
{
    public delegate void NewVersionArrived(object sender, EventArgs e);

    public interface IAutoUpdateManager
    {
        Version CurrentServerVersion { get; }

        event NewVersionArrived NewVersionArrivedEvent;

        FileInformationDto LastDownloadedClientVersion { get; }

        ClientAndServerVersion NewestVersions { get; }

        FileInformationDto DownloadNewestServer();

        void DownloadNewSellezoClientSetupToThisInstanceFileStore();

        void DownloadNewSellezoServerSetupToThisInstanceFileStore();
    }
}
