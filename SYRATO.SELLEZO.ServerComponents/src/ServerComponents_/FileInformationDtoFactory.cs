/*
 * Builds a file-information record for a file on disk, holding its name, size, four-part version,
 * company name and a fixed "/s" parameter string. The path and GUID overloads all lead into the
 * FileInfo/FileVersionInfo/Guid overload, which reads the file's metadata or creates a new GUID
 * where needed. Each record then goes through a company-name check. For one specific company, the
 * version fields are replaced with the product version parts.
 */
using System;
using System.Diagnostics;
using System.IO;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.ServerComponents_
{
    public class FileInformationDtoFactory
    {
        /// <summary>
        /// Alias and FileName both start as fileInfo.Name, which is the bare name without any
        /// directory.
        /// </summary>
        public static FileInformationDto CreateNew(FileInfo fileInfo, FileVersionInfo fileVersionInfo, Guid guid)
        {
            return SpecialCaseProcessor(
                    new FileInformationDto()
                    {
                        Id = guid,
                        Alias = fileInfo.Name,
                        FileName = fileInfo.Name,
                        FileMajorPart = fileVersionInfo.FileMajorPart,
                        FileMinorPart = fileVersionInfo.FileMinorPart,
                        FileBuildPart = fileVersionInfo.FileBuildPart,
                        FilePrivatePart = fileVersionInfo.FilePrivatePart,
                        CompanyName = fileVersionInfo.CompanyName,
                        Parameters = "/s",
                        Size = fileInfo.Length
                    }
                , fileVersionInfo
        );
        }
        private static FileInformationDto SpecialCaseProcessor(FileInformationDto fileInformationDto, FileVersionInfo fileVersionInfo)
        {
            // This is an ordinal, case-sensitive comparison. A null CompanyName does not match, so
            // the record is returned unchanged.
            if (string.Equals(fileInformationDto.CompanyName, "DF Deutsche Fiskal GmbH"))
            {
                return ProcessSpecialCaseFcc(fileInformationDto, fileVersionInfo);
            }

            return fileInformationDto;
        }
        private static FileInformationDto ProcessSpecialCaseFcc(FileInformationDto fileInformationDto, FileVersionInfo fileVersionInfo)
        {
            // Builds a new record instead of changing the input. It copies every field except the
            // four version parts, which come from the Product*Part properties.
            return new FileInformationDto()
            {
                Id = fileInformationDto.Id,
                Alias = fileInformationDto.Alias,
                FileName = fileInformationDto.FileName,
                FileMajorPart = fileVersionInfo.ProductMajorPart,
                FileMinorPart = fileVersionInfo.ProductMinorPart,
                FileBuildPart = fileVersionInfo.ProductBuildPart,
                FilePrivatePart = fileVersionInfo.ProductPrivatePart,
                CompanyName = fileInformationDto.CompanyName,
                Parameters = "/s",
                Size = fileInformationDto.Size
            };
        }
        public static FileInformationDto CreateNew(FileInfo fileInfo, FileVersionInfo fileVersionInfo)
        {
            // Each call gets a new random Id, so two records made for the same file differ in Id.
            return CreateNew(fileInfo, fileVersionInfo, Guid.NewGuid());
        }

        public static FileInformationDto CreateNew(string filePath, Guid guid)
        {
            FileInfo fileInfo = new FileInfo(filePath);
            // GetVersionInfo throws FileNotFoundException for a missing file.
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(filePath);
            return CreateNew(fileInfo, fileVersionInfo, guid);
        }
        public static FileInformationDto CreateNew(string filePath)
        {
            return CreateNew(filePath, Guid.NewGuid());
        }
    }
}
