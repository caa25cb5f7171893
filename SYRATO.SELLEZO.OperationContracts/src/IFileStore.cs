using System;
using System.Collections.Generic;
using System.IO;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.OperationContracts_
{
    /// <summary>
    /// The server's store of update and setup files.
    /// </summary>
    public interface IFileStore
    {
        IReadOnlyList<FileInformationDto> FileInformations { get; }

        IReadOnlyList<string> GetProductNames(FileInformationDto fileInformation);

        Stream Download(Guid id);

        bool ExistsPhysical(Guid id);

        Guid Upload(Stream stream);

        void Upload(Stream stream, Guid id);

        FileInformationDto AddOrUpdateFileInformation(SimpleFileInformation fileInformation);

        void Remove(Guid id);

        FileInformationDto GetNewestSellezoClientInStore();

        FileInformationDto GetNewestSellezoServerInStore();

        void DeleteOldSetupsFromDbFileStore(IReadOnlyList<SyratoProductInfo> syratoProductInfos, IReadOnlyList<FileInformationDto> fileInformations);

        void CleanUpSyratoSellezoServerFileStore();
    }
}
