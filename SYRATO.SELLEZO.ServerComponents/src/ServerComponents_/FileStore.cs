/*
 * Stores uploaded files on disk, each named after its Guid, and keeps an in-memory list of their
 * metadata that mirrors a database reached through query and command processors. An upload writes
 * the stream while hashing it with SHA-256, then checks the file's digital signature, and records
 * the id and hash as a pending entry. A following AddOrUpdateFileInformation call turns that
 * pending entry into a stored record, so the two calls must come in this order. Product names come
 * from matching file names against product setup regexes, and they drive the newest-version
 * lookups and the pruning of old setups. A separate cleanup pass deletes disk files that have no
 * record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Common.Logging;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.OperationContracts_;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using MoreLinq.Extensions;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;

using FileMode = System.IO.FileMode;

namespace SYRATO.SELLEZO.ServerComponents_
{
    public class FileStore : IFileStore
    {
        private readonly OperationContracts_.CQRS.IQueryProcessor _queryProcessor;
        private readonly OperationContracts_.CQRS.ICommandProcessor _commandProcessor;
        private readonly IProductInfoManager _productInfoManager;

        /// <summary>
        /// Holds the records of registered files; pending uploads are kept apart in _tempFiles
        /// until they are registered.
        /// </summary>
        private SynchronizedCollection<FileInformationDto> _fileInformations;
        public IReadOnlyList<FileInformationDto> FileInformations
        {
            // Returns a snapshot array, so callers can enumerate it while other threads add or
            // remove records.
            get => _fileInformations.ToArray();
            // Each assignment wraps the given records in a new SynchronizedCollection with a fresh
            // lock object.
            private set => _fileInformations = new SynchronizedCollection<FileInformationDto>(new object(), value);
        }


        /// <summary>
        /// Holds uploads that have been written and verified but not yet registered. Download
        /// refuses any id that is listed here.
        /// </summary>
        private readonly List<TempFile> _tempFiles = new List<TempFile>();
        private readonly string _storePath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "SYRATO SELLEZO Server FileStore");

        private readonly ILog _log = LogManager.GetLogger<FileStore>();


        /// <summary>
        /// Loads every stored record, fills in its product names from the current regexes, and
        /// ensures the store folder exists before any upload writes to it.
        /// </summary>
        public FileStore(OperationContracts_.CQRS.IQueryProcessor queryProcessor, OperationContracts_.CQRS.ICommandProcessor commandProcessor, IProductInfoManager productInfoManager)
        {
            _queryProcessor = queryProcessor;
            _commandProcessor = commandProcessor;
            _productInfoManager = productInfoManager;

            var fileInformations = _queryProcessor.Process(new FileInformationsQuery());
            foreach (var fileInfo in fileInformations)
            {
                var productNames = GetProductNames(fileInfo);
                fileInfo.SyratoProducts = productNames;
            }
            FileInformations = fileInformations;

            // Does nothing if the folder already exists.
            Directory.CreateDirectory(_storePath);
        }


        /// <summary>
        /// Builds a case-insensitive regex for each product on every call. Example: a file name
        /// that matches two setup regexes yields two names, and a name that matches none yields an
        /// empty array.
        /// </summary>
        public IReadOnlyList<string> GetProductNames(FileInformationDto fileInformation)
        {
            var syratoProducts =
                _productInfoManager.GetSyratoProducts()
                    .Where(x => new Regex(x.ApplicationSetupRegex, RegexOptions.IgnoreCase).IsMatch(fileInformation.FileName))
                    .Select(x => x.ApplicationName)
                    .ToArray();
            return syratoProducts;
        }


        public Stream Download(Guid id)
        {
            if (!FileExists(id))
            {
                // Thrown when the file is missing on disk, still pending, or has no record.
                throw new ArgumentOutOfRangeException("id", $"{id:D}", $"Die Datei mit der ID: {id:D} ist nicht im FileStore eingepflegt.");
            }

            // The caller owns the returned stream and must dispose it to release the file handle.
            return new FileStream(GetFileStorePathFromId(id), FileMode.Open, FileAccess.Read);
        }

        private string GetFileStorePathFromId(Guid id)
        {
            return Path.Combine(_storePath, $"{id:D}.file");
        }

        /// <summary>
        /// A file counts only when all three hold: it is on disk, it is not pending, and a record
        /// with its id exists.
        /// </summary>
        private bool FileExists(Guid id)
        {
            if (!ExistsPhysical(id)) return false;

            if (IsInTempFiles(id)) return false;

            return FileInformations.Any(x => x.Id == id);
        }

        private bool IsInTempFiles(Guid id)
        {
            return _tempFiles.Any(x => x.Id == id);
        }

        /// <summary>
        /// Checks only the disk, so it is also true for pending uploads and for unrecorded files.
        /// </summary>
        public bool ExistsPhysical(Guid id)
        {
            return File.Exists(GetFileStorePathFromId(id));
        }


        public Guid Upload(Stream stream)
        {
            var id = Guid.NewGuid();
            Upload(stream, id);
            return id;
        }

        //tempFile einfügen
        public void Upload(Stream stream, Guid id)
        {
            _log.Trace(m => m("Neue Datei wird in den Store geladen."));
            // Rewinding makes an already-read seekable stream be stored whole. A non-seekable
            // stream is copied from its current position.
            if (stream.CanSeek) stream.Seek(0, SeekOrigin.Begin);

            var fileStorePath = GetFileStorePathFromId(id);

            // Hashing happens while writing, so the content is read only once.
            var sha256 = new SHA256Managed();
            // FileMode.Create overwrites any existing file with the same id.
            using (var file = new FileStream(fileStorePath, FileMode.Create))
            {
                var cryptoStream = new CryptoStream(file, sha256, CryptoStreamMode.Write);
                stream.CopyTo(cryptoStream);
                // Finalizes the hash transform. Without this call, sha256.Hash would not hold the
                // digest read below.
                cryptoStream.FlushFinalBlock();
            }
            var hash = sha256.Hash;

            var tempFile = new TempFile(id, hash);

            // Added before verification so that VerifyFileIntegrity can remove it again on
            // failure.
            _tempFiles.Add(tempFile);

            // If verification fails, the written file stays on disk without a record, and the
            // cleanup pass later deletes it.
            VerifyFileIntegrity(fileStorePath, tempFile);

            _log.Trace(m => m("Neue Datei wurde im Store gespeichert. ID: {0}", id));
        }

        //Die Dateiintegrität der Hauptdatei wird mit der digitalen Signatur der Datei geprüft.
        private void VerifyFileIntegrity(string filepath, TempFile tempFile)
        {
            try
            {
                // Throws when the file carries no Authenticode signature, which sends control to
                // the catch block.
                X509Certificate.CreateFromSignedFile(filepath);
                // Mono has no wintrust.dll: there only the signer certificate is read.
                if (Type.GetType("Mono.Runtime") == null && !IsSignatureTrusted(filepath))
                {
                    throw new CryptographicException("Die digitale Signatur der Datei ist ungültig oder nicht vertrauenswürdig.");
                }
            }
            catch (Exception)
            {
                // The pending entry is dropped, so a later AddOrUpdateFileInformation for this id
                // is rejected. The bare throw passes the original exception on with its stack.
                _tempFiles.Remove(tempFile);
                _log.Error(m => m($"Downloaded file {tempFile.Id} seems corrupted. Integrity check failed."));
                throw;
            }
        }

        public FileInformationDto AddOrUpdateFileInformation(SimpleFileInformation fileInformation)
        {
            if (fileInformation is null) throw new ArgumentNullException(nameof(fileInformation));
            _log.Trace(m => m("FileInformations werden empfangen. ID: {0}, File:{1}", fileInformation.Id, fileInformation.FileName));
            var id = fileInformation.Id;
            var fileExists = ExistsPhysical(id);
            var isInTempFiles = IsInTempFiles(id);

            // Both conditions are needed. A second call for the same id fails because the pending
            // entry is removed further below.
            if (!fileExists || !isInTempFiles) 
            {
                throw new ArgumentOutOfRangeException(
                    "id", $"{id:D}", $"Zur Datei mit der ID: {id:D} wurde vorher kein fehlerfreier upload durchgeführt.");
            }

            // The DTO is built from the stored file itself, and its descriptive fields are then
            // taken from the caller.
            var fileInfo = FileInformationDtoFactory.CreateNew(GetFileStorePathFromId(id), id);
            fileInfo.Alias = fileInformation.Alias;
            fileInfo.FileName = fileInformation.FileName;
            fileInfo.Parameters = fileInformation.Parameters;
            // The hash comes from the upload step, not from anything the caller sent.
            fileInfo.Sha256Hash = _tempFiles.Single(x => x.Id == id).Hash;
            fileInfo.IsUploadManually = fileInformation.IsUploadManually;

            // The record is persisted first. If the command throws, the entry stays pending and
            // the call can be repeated.
            _commandProcessor.Process(new AddOrUpdateFileInformationCommand(fileInfo));

            _tempFiles.RemoveAll(x => x.Id == id);
            fileInfo.SyratoProducts = GetProductNames(fileInfo);

            // Appended to the in-memory list so that Download accepts the id from now on.
            _fileInformations.Add(fileInfo);

            _log.Trace(m => m("FileInformations wurden empfangen. Datei wurde erfolgreich im Store eingetragen. ID: {0}, File:{1}", fileInformation.Id, fileInformation.FileName));

            return fileInfo;
        }

        /// <summary>
        /// Removes the record from memory, then from the database, then deletes the file on disk.
        /// File.Delete does not throw when the file is already gone.
        /// </summary>
        public void Remove(Guid id)
        {
            var fileInfo = _fileInformations.FirstOrDefault(x => x.Id == id);
            _fileInformations.Remove(fileInfo);
            _commandProcessor.Process(new RemoveFileInformationCommand(id));
            File.Delete(GetFileStorePathFromId(id));
        }

        public FileInformationDto GetNewestSellezoClientInStore()
        {
            var sellezoClientFileInfos =
                FileInformations.Where(x => x.SyratoProducts.Contains("SELLEZO Client"))
                    .ToArray();
            if (sellezoClientFileInfos.Any())
            {
                // MoreLinq's MaxBy returns every entry that shares the highest
                // FileVersionComputed, and First picks one of them. The non-empty check above is
                // why null is returned only when no client setup is stored.
                return sellezoClientFileInfos.MaxBy(x => x.FileVersionComputed).First();
            }
            return null;
        }

        public FileInformationDto GetNewestSellezoServerInStore()
        {
            var sellezoClientFileInfos =
                FileInformations.Where(x => x.SyratoProducts.Contains("SELLEZO Server"))
                    .ToArray();
            if (sellezoClientFileInfos.Any())
            {
                // Same selection as for the client, but over files matched to the server product.
                return sellezoClientFileInfos.MaxBy(x => x.FileVersionComputed).First();
            }
            return null;
        }

        /// <summary>
        /// Works on the lists it is given rather than on FileInformations, but deletes through
        /// Remove, which also changes this store's list, the database and the disk.
        /// </summary>
        public void DeleteOldSetupsFromDbFileStore(IReadOnlyList<SyratoProductInfo> syratoProductInfos, IReadOnlyList<FileInformationDto> fileInformations)
        {
            _log.Trace(m => m("Starte Methode = {0}", nameof(DeleteOldSetupsFromDbFileStore)));

            //Informationen zusammenführen
            //SyratoProductInfos in RegexStrings für Performance umwandeln
            var setupRegexList = syratoProductInfos.Select(x => x.ApplicationSetupRegex).Distinct().ToList();

            //Outer Zusammenführung
            //FileInformations in RegexStrings für Performance umwandeln
            var fileInfosWithRegexAndVersion = fileInformations.Select(
                fileInfo =>
                {
                    // Each file is assigned to the first distinct regex it matches, in the order
                    // of syratoProductInfos. A file that matches none yields null and is filtered
                    // out before grouping.
                    var matchingRegex = setupRegexList.Where(
                            regexString => new Regex(
                                regexString,
                                RegexOptions.IgnoreCase).IsMatch(fileInfo.FileName))
                        .Select(regex => new
                        {
                            FileInformationDto = new FileInformationDto()
                            {
                                Id = fileInfo.Id,
                                Alias = fileInfo.Alias,
                                FileName = fileInfo.FileName,
                                Parameters = fileInfo.Parameters,
                                FileMajorPart = fileInfo.FileMajorPart,
                                FileMinorPart = fileInfo.FileMinorPart,
                                FileBuildPart = fileInfo.FileBuildPart,
                                FilePrivatePart = fileInfo.FilePrivatePart,
                                CompanyName = fileInfo.CompanyName,
                                Size = fileInfo.Size,
                                Sha256Hash = fileInfo.Sha256Hash,
                                TimeStamp = fileInfo.TimeStamp,
                                IsUploadManually = fileInfo.IsUploadManually
                            },
                            ApplicationSetupRegexString = regex,
                            FileBuildVersionInfo = fileInfo.FileVersionComputed
                        })
                        .FirstOrDefault();
                    // The copied DTO is reused in every later list, so the Contains check further
                    // down compares the same instances.
                    return matchingRegex;
                }).ToList();

            //Gruppieren nach FileInformationDto alle die zu einem Produkt gehören (Regex)
            var fileInfosGroupedByProduct = fileInfosWithRegexAndVersion
                .Where(x => x != null)
                .GroupBy(x => x.ApplicationSetupRegexString).ToList();

            // Minimum number of setups kept per product regex.
            var quantityToKeepFileInfosPerSetup = 3;


            // Each group holds the files of one product regex.
            foreach (var fileInfoGroupedByProduct in fileInfosGroupedByProduct)
            {
                // Sortiert Descended. Zuerst TimeStamp und falls Timestamps gleich dann nach Version.
                var fileInfoGroupedByProductFileInfoGroupedSorted = fileInfoGroupedByProduct
                    .OrderByDescending(x => x.FileInformationDto.TimeStamp)
                    .ThenByDescending(x => x.FileBuildVersionInfo)
                    .ToList();


                //Jüngsten Dateiinfo extrahieren
                var newFileInfos = fileInfoGroupedByProductFileInfoGroupedSorted
                    .Select(x => x.FileInformationDto)
                    .Where(fileInfo => fileInfo.TimeStamp > DateTime.Now.AddDays(-14))
                    .ToList();


                // Total number of files in this product's group.
                var countFileInfos = fileInfoGroupedByProductFileInfoGroupedSorted
                    .Select(x => x.FileInformationDto).Count();


                // Example: a group of 5 with only 1 file newer than 14 days gives 1 < 3 and 5 > 1,
                // so the keep list becomes the 3 newest by timestamp. If 4 files were recent, all
                // 4 would be kept and only 1 deleted.
                if (newFileInfos.Count < quantityToKeepFileInfosPerSetup && countFileInfos > newFileInfos.Count)
                {
                    //Falls solche mit erstellungsdatum das letzte 14 Tage ist sind, dann nimm die
                    //neuesten hinzu die bis zum Limit fehlen
                    newFileInfos = fileInfoGroupedByProductFileInfoGroupedSorted
                        .Select(x => x.FileInformationDto)
                        .Take(quantityToKeepFileInfosPerSetup)
                        .ToList();
                }

                // Groups of 3 or fewer files are never pruned, whatever their age.
                if (countFileInfos <= quantityToKeepFileInfosPerSetup)
                {
                    // Nichts löschen, da einfach nicht genug vorhanden sind. Also Wurscht.
                    continue;
                }
                //Lösche alle verbleibenden
                var fileInformationsForDeletion = fileInfoGroupedByProductFileInfoGroupedSorted
                    .Select(x => x.FileInformationDto)
                    .Where(fileInfo => !newFileInfos.Contains(fileInfo))
                    .ToList();

                // Every file of the group that is not in the keep list is deleted.
                foreach (var fileInformationForDeletion in fileInformationsForDeletion)
                {
                    // Goes through Remove, so the record, the database entry and the disk file all
                    // disappear.
                    Remove(fileInformationForDeletion.Id);
                }

            }


        }

        public void CleanUpSyratoSellezoServerFileStore()
        {
            _log.Trace(m => m("Starte die Bereinigung vom Syrato SELLEZO Server FileStore."));
            // Any id missing from the records counts as orphaned, including pending uploads.
            // Running this while an upload awaits registration deletes that upload's file.
            var fileIdsFromDb = FileInformations.Select(x => x.Id).ToArray();
            var fileNamesFromFolder = Directory.GetFiles(_storePath);
            foreach (var fileName in fileNamesFromFolder)
            {
                var uploadFileName = Path.GetFileNameWithoutExtension(fileName);
                // Only files whose name (without extension) parses as a Guid are candidates for
                // deletion.
                if (Guid.TryParse(uploadFileName, out var guidFromFileName))
                {
                    if (!fileIdsFromDb.Contains(guidFromFileName))
                    {
                        File.Delete(fileName);
                        _log.Trace(m => m("Lösche die Datei '{0}' vom Syrato SELLEZO Server FileStore.", fileName));
                    }
                }
                else
                {
                    // Files with other names are left in place and only logged.
                    _log.Warn(m => m("Konnte den Dateinamen im Syrato SELLEZO Server FileStore nicht zur einen gültigen Guid umwandeln. Dateiname = {0}", uploadFileName));
                }
                
            }
            _log.Trace(m => m("Beende die Bereinigung vom Syrato SELLEZO Server FileStore."));
        }

        /// <summary>
        /// Action id passed to WinVerifyTrust to select the verification policy.
        /// </summary>
        private static readonly Guid WinTrustActionGenericVerifyV2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        /// <summary>
        /// Sequential layout mirrors the native structure, so field order and types must not
        /// change. cbStruct carries the marshaled size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WinTrustFileInfo
        {
            public uint cbStruct;
            public string pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        /// <summary>
        /// Sequential layout must match the native structure. pFile points to the unmanaged
        /// WinTrustFileInfo selected by dwUnionChoice.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WinTrustData
        {
            public uint cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public uint dwUIChoice;
            public uint fdwRevocationChecks;
            public uint dwUnionChoice;
            public IntPtr pFile;
            public uint dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public uint dwProvFlags;
            public uint dwUIContext;
        }

        /// <summary>
        /// Imported from the Windows trust library, so IsSignatureTrusted is only reachable where
        /// that library exists.
        /// </summary>
        [DllImport("wintrust.dll", ExactSpelling = true, SetLastError = false)]
        private static extern int WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, ref WinTrustData pWVTData);

        // Prüft Signatur und Vertrauenskette der Datei (keine UI, ohne Sperrlistenprüfung).
        private static bool IsSignatureTrusted(string filepath)
        {
            var fileInfo = new WinTrustFileInfo
            {
                cbStruct = (uint)Marshal.SizeOf(typeof(WinTrustFileInfo)),
                pcwszFilePath = filepath
            };
            // WinTrustData holds a pointer, so the file info needs an unmanaged copy that lives
            // until the call returns.
            var fileInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WinTrustFileInfo)));
            // false is passed because the block is freshly allocated, so there is no old content
            // to release.
            Marshal.StructureToPtr(fileInfo, fileInfoPtr, false);
            try
            {
                var data = new WinTrustData
                {
                    cbStruct = (uint)Marshal.SizeOf(typeof(WinTrustData)),
                    dwUIChoice = 2,
                    fdwRevocationChecks = 0,
                    dwUnionChoice = 1,
                    pFile = fileInfoPtr,
                    dwStateAction = 0
                };
                // A return value of 0 means the signature and its chain were accepted. Any other
                // value yields false.
                return WinVerifyTrust(new IntPtr(-1), WinTrustActionGenericVerifyV2, ref data) == 0;
            }
            finally
            {
                // DestroyStructure releases the marshaled path string before FreeHGlobal frees the
                // block itself. Both run even if the call throws.
                Marshal.DestroyStructure(fileInfoPtr, typeof(WinTrustFileInfo));
                Marshal.FreeHGlobal(fileInfoPtr);
            }
        }

        /// <summary>
        /// Pairs a pending upload's id with the SHA-256 digest computed while it was written.
        /// </summary>
        private class TempFile
        {
            public Guid Id { get; }
            public byte[] Hash { get; }

            public TempFile(Guid id, byte[] hash)
            {
                Id = id;
                Hash = hash;
            }
        }
    }
}
