/*
 * Persists one object per type as a JSON file named after the type inside a shared documents
 * folder. Save writes a temp file first and then replaces the main file with it. Load prefers a
 * leftover temp file that reads back completely, falls back to the main file, and returns a new T
 * whenever nothing can be read.
 */
namespace SYRATO.SELLEZO.SharedComponents_
{
    using System;
    using System.IO;
    using System.Runtime.Serialization.Json;
    using SYRATO.SELLEZO.OperationContracts_.Shared;

    public class FileRepository : IFileRepository
    {
        /// <summary>
        /// Files use the type's short Name, so a type Settings maps to "Settings.json" and
        /// "Settings_temp.json"; same-named types from different namespaces share one file.
        /// </summary>
        private readonly string _fileDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), @"SYRATO SELLEZO");

        public void Save<T>(T obj)
        {
            if (!Directory.Exists(_fileDir))
            {
                Directory.CreateDirectory(_fileDir);
            }

            //First store tempfile 
            //After writing was successfull replace/copy file to real destination
            //So no partialy written files will be loaded in case of Exception)
            var fileTemp = Path.Combine(_fileDir, typeof(T).Name + "_temp.json");
            using (var stream = new FileStream(fileTemp, FileMode.Create))
            {
                var serializer = new DataContractJsonSerializer(typeof(T));
                serializer.WriteObject(stream, obj);
            }

            var file = Path.Combine(_fileDir, typeof(T).Name + ".json");
            // File.Move without overwrite throws when the target exists, hence the delete first;
            // if the move then fails, only the temp copy remains, which Load promotes.
            if (File.Exists(file))
            {
                File.Delete(file);
            }

            File.Move(fileTemp, file);
        }

        public T Load<T>()
            where T : new()
        {
            try
            {
                var file = Path.Combine(_fileDir, typeof(T).Name + ".json");
                var fileTemp = Path.Combine(_fileDir, typeof(T).Name + "_temp.json");

                // A leftover temp file is promoted ahead of the main file only when it can be read
                // back completely; otherwise the main file is used.
                var tempReadable = false;
                if (File.Exists(fileTemp))
                {
                    try
                    {
                        // The object is read only to prove the temp file is complete; the result
                        // is discarded and the file is read again after promotion.
                        ReadObject<T>(fileTemp);
                        tempReadable = true;
                    }
                    catch (Exception)
                    {
                    }
                }

                if (tempReadable)
                {
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }

                    File.Move(fileTemp, file);
                    return ReadObject<T>(file);
                }

                if (File.Exists(file))
                {
                    return ReadObject<T>(file);
                }

                // Missing files and any exception, such as a corrupt main file or a failed delete
                // or move, yield a fresh new T() instead of an error.
                return new T();
            }
            catch (Exception)
            {
                return new T();
            }
        }

        private T ReadObject<T>(string file)
            where T : new()
        {
            // Both callers check that the file exists first, so OpenOrCreate here opens rather
            // than creates.
            using (var stream = new FileStream(file, FileMode.OpenOrCreate))
            {
                var serializer = new DataContractJsonSerializer(typeof(T));
                return (T)serializer.ReadObject(stream);
            }
        }
    }
}
