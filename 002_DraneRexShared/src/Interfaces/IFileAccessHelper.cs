/*
 * Contract for the platform file layer: it resolves folder and file paths, writes and reads text
 * by file name, handles user data files, and copies or deletes database files. The bool results
 * report whether an operation succeeded. The public modifiers on members need C# 8 or later and
 * mean the same as the default interface access.
 */
using Xamarin.Essentials;

namespace DraneRex.Shared.Interfaces
{
    public interface IFileAccessHelper
    {
        public string GetSpecialFolderLocalApplicationDataFolder();
        public string GetSpecialFolderPersonal();

        public string GetLocalApplicationDataFilePath(string filename);
        public string GetUserAccessibleFilePath(string filename);

        public void WriteData(string fileName, string data);
        public void ExportTextFile(string fileName, string data);
        public void WriteDataToAccessibleFolder(string fileName, string data);

        public string ReadData(string filename);

        public void DecompressUserDataFiles();

        public bool DoUserDataFilesExistInPersonalFolder();

        public bool CopyUserDataFilesFromAssets();

        public bool CopyDatabaseFromAssets(string path, string dbFilename);

        public bool DeleteFile(string dbPath);

    }
}
