using System;
using System.IO;
using System.IO.Compression;
using DraneRex.Shared.Config;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;

namespace DraneRex.Droid.Helpers
{
    /// <summary>
    /// The app's files: its data in the private Personal folder, the databases and old user data
    /// bundled in the assets, and exports to the documents folder.
    /// </summary>
    public class FileAccessHelper : IFileAccessHelper
    {
        public string GetSpecialFolderLocalApplicationDataFolder()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        }

        public string GetSpecialFolderPersonal()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }

        public string GetLocalApplicationDataFilePath(string filename)
        {
            return Path.Combine(GetSpecialFolderLocalApplicationDataFolder(), filename);
        }

        public string GetUserAccessibleFilePath(string filename)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), filename);
        }

        public void WriteData(string fileName, string data)
        {
            File.WriteAllText(Path.Combine(GetSpecialFolderPersonal(), fileName), data);
        }

        public void ExportTextFile(string fileName, string data)
        {
            WriteDataToAccessibleFolder(fileName, data);
        }

        public void WriteDataToAccessibleFolder(string fileName, string data)
        {
            string path = GetUserAccessibleFilePath(fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, data);
        }

        /// <summary>
        /// An empty string when the file is not there.
        /// </summary>
        public string ReadData(string filename)
        {
            string path = Path.Combine(GetSpecialFolderPersonal(), filename);
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        /// <summary>
        /// The old app kept its user data gzipped in "name.dat" files; each is unpacked beside it as
        /// "name.txt". A file that is not gzipped is left as it is, to be read as it stands.
        /// </summary>
        public void DecompressUserDataFiles()
        {
            foreach (string name in MainConfig.UserDataFilenames)
            {
                string datPath = Path.Combine(GetSpecialFolderPersonal(), name + MainConfig.DataFileExtension);
                if (!File.Exists(datPath))
                {
                    continue;
                }

                string txtPath = Path.Combine(GetSpecialFolderPersonal(), name + MainConfig.TextFileExtension);
                try
                {
                    using (var gzip = new GZipStream(File.OpenRead(datPath), CompressionMode.Decompress))
                    using (var txt = File.Create(txtPath))
                    {
                        gzip.CopyTo(txt);
                    }
                }
                catch (InvalidDataException)
                {
                    File.Delete(txtPath);
                }
            }
        }

        public bool DoUserDataFilesExistInPersonalFolder()
        {
            foreach (string name in MainConfig.UserDataFilenames)
            {
                if (File.Exists(Path.Combine(GetSpecialFolderPersonal(), name + MainConfig.DataFileExtension)))
                {
                    return true;
                }
            }
            return false;
        }

        public bool CopyUserDataFilesFromAssets()
        {
            foreach (string name in MainConfig.UserDataFilenames)
            {
                CopyAsset(name + MainConfig.DataFileExtension, Path.Combine(GetSpecialFolderPersonal(), name + MainConfig.DataFileExtension));
            }
            return true;
        }

        /// <summary>
        /// Overwrites the file. A connection the app holds open on that database is closed first,
        /// so the next query opens the new file.
        /// </summary>
        public bool CopyDatabaseFromAssets(string path, string dbFilename)
        {
            var dataBaseType = dbFilename == MainConfig.CurrentContentDatabaseFilename ? DataBaseType.CONTENT_DATA : DataBaseType.SAVE_DATA;
            DatabaseManager.CloseDatabase(dataBaseType).Wait();

            Directory.CreateDirectory(path);
            CopyAsset(dbFilename, Path.Combine(path, dbFilename));
            return true;
        }

        public bool DeleteFile(string dbPath)
        {
            if (!File.Exists(dbPath))
            {
                return false;
            }
            File.Delete(dbPath);
            return true;
        }

        private static void CopyAsset(string assetName, string destinationPath)
        {
            using (var asset = Android.App.Application.Context.Assets.Open(assetName))
            using (var destination = File.Create(destinationPath))
            {
                asset.CopyTo(destination);
            }
        }
    }
}
