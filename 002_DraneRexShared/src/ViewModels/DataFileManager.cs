/*
 * Keeps the content and user-data database files in the personal folder, restoring them through
 * IFileAccessHelper.CopyDatabaseFromAssets. The startup routine first deletes files listed as
 * previous content names, then copies the user-data file only if it is absent, and copies the
 * content file if it is absent. A debug flag forces both files to be re-copied. Each public method
 * returns the result of the last copy it ran, or false if it copied nothing.
 */
using System.IO;
using DraneRex.Shared.Config;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.Helpers;

namespace DraneRex.Shared.ViewModels
{
    public class DataFileManager
    {
        /// <summary>
        /// Overwrites the user-data file only when it already exists. If the file is missing,
        /// nothing is copied and false is returned.
        /// </summary>
        public static bool ResetAppProgress()
        {
            var result = false;
            var fileHelper = ServiceContainer.Resolve<IFileAccessHelper>();
            string pathToNewFolder = fileHelper.GetSpecialFolderPersonal();
            string filename = MainConfig.CurrentUserDataDatabaseFilename;
            var pathToDataFile = Path.Combine(pathToNewFolder, filename);

            if (File.Exists(pathToDataFile))
            {
                result = fileHelper.CopyDatabaseFromAssets(pathToNewFolder, filename);
            }
            return result;
        }

        public static bool CopyContentAndUserDatabaseFilesAtStartUp()
        {
            var result = false;
            var fileHelper = ServiceContainer.Resolve<IFileAccessHelper>();
            string pathToNewFolder = fileHelper.GetSpecialFolderPersonal();

            string filenameContentDB = MainConfig.CurrentContentDatabaseFilename;
            string filenameUserDataDB = MainConfig.CurrentUserDataDatabaseFilename;

            // Old content files are removed on every start, whatever the debug flag says.
            foreach (string filename in MainConfig.PreviousContentDatabaseFilename)
            {
                DeleteFile(pathToNewFolder, filename);
            }

            var pathToUserDataFile = Path.Combine(pathToNewFolder, filenameUserDataDB);

            // When this flag is set, the existing user-data file is replaced. A successful copy
            // here makes the check below skip a second copy.
            if (MainConfig.Debug.IsCopyContentDatabase)
            {
                foreach (string filename in MainConfig.PreviousUserDataDatabaseFilename)
                {
                    DeleteFile(pathToNewFolder, filename);
                }
                if (File.Exists(pathToUserDataFile))
                {
                    result = fileHelper.CopyDatabaseFromAssets(pathToNewFolder, filenameUserDataDB);
                }
            }

            // With the flag off and both files present, no copy runs, so the method returns false
            // even though nothing failed.
            if (!File.Exists(pathToUserDataFile))
            {
                result = fileHelper.CopyDatabaseFromAssets(pathToNewFolder, filenameUserDataDB);
            }

            var pathToContentFile = Path.Combine(pathToNewFolder, filenameContentDB);
            if (!File.Exists(pathToContentFile) || MainConfig.Debug.IsCopyContentDatabase)
            {
                result = fileHelper.CopyDatabaseFromAssets(pathToNewFolder, filenameContentDB);
            }

            return result;
        }

        /// <summary>
        /// Missing files are ignored, so it can be called for names that were never created.
        /// </summary>
        private static void DeleteFile(string path, string filename)
        {
            string pathToFile = Path.Combine(path, filename);
            if (File.Exists(pathToFile))
            {
                File.Delete(pathToFile);
            }
        }
    }
}
