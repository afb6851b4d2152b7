using System;
using System.IO;
using Microsoft.Win32;

namespace WelvaTra.FamilyManager.Registers
{
    /// <summary>
    /// Application parameters class.
    /// </summary>
    internal static partial class RegSettings
    {
        /// <summary>
        /// The application's parameters from windows registry.
        /// </summary>
        internal static class DataManager
        {
            #region System Registry Settings

            #region Const registry folder locations

            private const string CompanyName = nameof(WelvaTra);
            /// <summary>
            /// Shares the WelvaTra company key with the other tools, so only this name keeps its
            /// settings apart.
            /// </summary>
            private const string AppName = "WelvaTra Data Manager";
            private const string AppSubKeyName = @"SOFTWARE\" + CompanyName + @"\" + AppName;
            private const string AppFullKeyName = @"HKEY_CURRENT_USER\" + @"SOFTWARE\" + CompanyName + @"\" + AppName;

            private const string DatabaseKeyName = "DatabaseFilePath";
            private const string ImagesFolderKeyName = "ImagesFolderPath";
            private const string FamiliesKeyName = "FamiliesFolderPath";

            #endregion

            /// <summary>
            /// Full database file path.
            /// </summary>
            public static string DatabaseFilePath { get; set; }

            /// <summary>
            /// Full path to the folder containing the images.
            /// </summary>
            public static string ImagesFolderPath { get; set; }

            /// <summary>
            /// Full path to the folder containing the rfa files.
            /// </summary>
            public static string FamiliesFolderPath { get; set; }

            /// <summary>
            /// Load application parameters from windows registry.
            /// </summary>
            public static void LoadSettings()
            {
                // Missing key triggers defaults; an existing key with missing values is left as is
                // and those properties load as null.
                try
                {
                    // The opened key is disposed when this block ends.
                    using RegistryKey key = Registry.CurrentUser.OpenSubKey(AppSubKeyName);
                    // ResetSettings re-enters LoadSettings only once the key exists, so a key that
                    // cannot be created does not make the two recurse without end.
                    if (key == null) ResetSettings();
                }
                catch (Exception) { }

                // Each value is read on its own so one failure leaves only that property null.
                try { DatabaseFilePath = Registry.GetValue(AppFullKeyName, DatabaseKeyName, null) as string; } catch (Exception) { }
                try { ImagesFolderPath = Registry.GetValue(AppFullKeyName, ImagesFolderKeyName, null) as string; } catch (Exception) { }
                try { FamiliesFolderPath = Registry.GetValue(AppFullKeyName, FamiliesKeyName, null) as string; } catch (Exception) { }
            }

            /// <summary>
            /// Writes the contents of the member DatabaseFilePath,
            /// ImagesFolderPath and FamiliesFolderPath in windows registry.
            /// </summary>
            public static void SaveSettings()
            {
                // SetValue does not accept null, hence the empty-string fallback, which reads back
                // as "".
                try { Registry.SetValue(AppFullKeyName, DatabaseKeyName, DatabaseFilePath ?? ""); } catch (Exception) { }
                try { Registry.SetValue(AppFullKeyName, ImagesFolderKeyName, ImagesFolderPath ?? ""); } catch (Exception) { }
                try { Registry.SetValue(AppFullKeyName, FamiliesKeyName, FamiliesFolderPath ?? ""); } catch (Exception) { }
            }

            /// <summary>
            /// Create new registers for parameters.
            /// </summary>
            private static void ResetSettings()
            {
                // Resolves to the all-users data folder plus WelvaTra\WelvaTra Data Manager.
                string commonFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), CompanyName + @"\" + AppName);

                // E.g. ...\WelvaTra Data Manager\Database\WelvaTra Data Manager.db; only the path
                // is stored.
                try { Registry.SetValue(AppFullKeyName, DatabaseKeyName, Path.Combine(commonFolder, @"Database\" + AppName + ".db")); } catch (Exception) { }
                try { Registry.SetValue(AppFullKeyName, ImagesFolderKeyName, Path.Combine(commonFolder, @"Images")); } catch (Exception) { }
                try { Registry.SetValue(AppFullKeyName, FamiliesKeyName, Path.Combine(commonFolder, @"Families")); } catch (Exception) { }

                // Reload after set values, if they could be written
                using RegistryKey key = Registry.CurrentUser.OpenSubKey(AppSubKeyName);
                if (key != null) LoadSettings();
            }

            /// <summary>
            /// Returns true if the database folder is present in the file system.
            /// </summary>
            public static bool ExistsDatabaseFolder() { return !string.IsNullOrEmpty(DatabaseFilePath) && Directory.Exists(Directory.GetParent(DatabaseFilePath).FullName); }

            /// <summary>
            /// Returns true if the images folder is present in the file system.
            /// </summary>
            public static bool ExistsImagesFolder() { return Directory.Exists(ImagesFolderPath); }

            /// <summary>
            /// Returns true if the families folder is present in the file system.
            /// </summary>
            public static bool ExistsFamiliesFolder() { return Directory.Exists(FamiliesFolderPath); }

            /// <summary>
            /// Creates all the folders if they do not exist in the file system.
            /// </summary>
            public static void CreateAllFolders()
            {
                // Results are ignored, so one failed folder does not stop the others.
                CreateDatabaseFolder();
                CreateImagesFolder();
                CreateFamiliesFolder();
            }

            /// <summary>
            /// Creates the database folder if it doesn't exist in the file system.
            /// </summary>
            public static bool CreateDatabaseFolder() { return !string.IsNullOrEmpty(DatabaseFilePath) && CreateFolder(Directory.GetParent(DatabaseFilePath).FullName); }

            /// <summary>
            /// Creates the images folder if it doesn't exist in the file system.
            /// </summary>
            public static bool CreateImagesFolder() { return CreateFolder(ImagesFolderPath); }

            /// <summary>
            /// Creates the families folder if it doesn't exist in the file system.
            /// </summary>
            public static bool CreateFamiliesFolder() { return CreateFolder(FamiliesFolderPath); }

            /// <summary>
            /// Creates a folder in the file system.
            /// </summary>
            /// <param name="path">The full folder path.</param>
            /// <returns>Returns true if the folder exists or has been created.</returns>
            public static bool CreateFolder(string path)
            {
                // Unlike the other tools' helper this one is public, so callers may pass any path,
                // including null; Directory.Exists returns false for that and CreateDirectory then
                // throws, which turns into false.
                if (Directory.Exists(path)) return true;

                try
                {
                    Directory.CreateDirectory(path);
                    return true;
                }
                catch (Exception) { return false; }
            }

            #endregion
        }
    }
}
