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
        internal static class FamilyManager
        {
            #region System Registry Settings

            #region Const registry folder locations

            /// <summary>
            /// nameof yields the plain identifier text, so renaming the namespace segment WelvaTra
            /// silently moves every registry key and default folder.
            /// </summary>
            private const string CompanyName = nameof(WelvaTra);
            private const string AppName = "WelvaTra Family Manager";
            /// <summary>
            /// Relative to HKEY_CURRENT_USER, so each user holds their own copy of these settings.
            /// </summary>
            private const string AppSubKeyName = @"SOFTWARE\" + CompanyName + @"\" + AppName;
            /// <summary>
            /// Registry.GetValue and SetValue need the hive name in the path, so this must stay in
            /// step with AppSubKeyName.
            /// </summary>
            private const string AppFullKeyName = @"HKEY_CURRENT_USER\" + @"SOFTWARE\" + CompanyName + @"\" + AppName;

            private const string DatabaseKeyName = "DatabaseFilePath";
            private const string ImagesFolderKeyName = "ImagesFolderPath";
            private const string FamiliesKeyName = "FamiliesFolderPath";
            private const string RangeFilterKeyName = "RangeFilterFilePath";
            /// <summary>
            /// Declared but no member below reads or writes it, so no ExportDbEnabled value is ever
            /// stored from here.
            /// </summary>
            private const string ExportDbEnabledKeyName = "ExportDbEnabled";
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
            /// Full path to the idtfilt file.
            /// </summary>
            public static string RangeFilterFilePath { get; set; }

            /// <summary>
            /// Load application parameters from windows registry.
            /// </summary>
            public static void LoadSettings()
            {
                // Defaults are written only when the whole key is absent; a key that exists but
                // lacks some values keeps them missing, and those properties load as null.
                try
                {
                    // The opened key is disposed when this block ends.
                    using RegistryKey key = Registry.CurrentUser.OpenSubKey(AppSubKeyName);
                    // ResetSettings calls LoadSettings again only once the key exists, so a failed
                    // write does not make the two call each other without end.
                    if (key == null) ResetSettings();
                }
                catch (Exception) { }

                // Each read has its own try so one bad value does not stop the rest; a missing
                // value or a non-string value leaves the property null.
                try { DatabaseFilePath = Registry.GetValue(AppFullKeyName, DatabaseKeyName, null) as string; } catch (Exception) { }
                try { ImagesFolderPath = Registry.GetValue(AppFullKeyName, ImagesFolderKeyName, null) as string; } catch (Exception) { }
                try { FamiliesFolderPath = Registry.GetValue(AppFullKeyName, FamiliesKeyName, null) as string; } catch (Exception) { }
                try { RangeFilterFilePath = Registry.GetValue(AppFullKeyName, RangeFilterKeyName, null) as string; } catch (Exception) { }
            }

            /// <summary>
            /// Writes the contents of the member DatabaseFilePath, ImagesFolderPath,
            /// FamiliesFolderPath and RangeFilterFilePath in windows registry.
            /// </summary>
            public static void SaveSettings()
            {
                // Null is written as an empty string because SetValue rejects null; the empty
                // string then loads back as "", not null.
                try { Registry.SetValue(AppFullKeyName, DatabaseKeyName, DatabaseFilePath ?? ""); } catch (Exception) { }
                try { Registry.SetValue(AppFullKeyName, ImagesFolderKeyName, ImagesFolderPath ?? ""); } catch (Exception) { }
                try { Registry.SetValue(AppFullKeyName, FamiliesKeyName, FamiliesFolderPath ?? ""); } catch (Exception) { }
                try { Registry.SetValue(AppFullKeyName, RangeFilterKeyName, RangeFilterFilePath ?? ""); } catch (Exception) { }
            }

            /// <summary>
            /// Create new registers for parameters.
            /// </summary>
            private static void ResetSettings()
            {
                // Defaults live under the all-users data folder, e.g.
                // C:\ProgramData\WelvaTra\WelvaTra Family Manager, while the paths pointing there
                // are per user.
                string commonFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), CompanyName + @"\" + AppName);

                // Gives ...\WelvaTra Family Manager\Database\WelvaTra Family Manager.db; the file
                // itself is not created here.
                try { Registry.SetValue(AppFullKeyName, DatabaseKeyName, Path.Combine(commonFolder, @"Database\" + AppName + ".db")); } catch (Exception) { }
                try { Registry.SetValue(AppFullKeyName, ImagesFolderKeyName, Path.Combine(commonFolder, @"Images")); } catch (Exception) { }
                try { Registry.SetValue(AppFullKeyName, FamiliesKeyName, Path.Combine(commonFolder, @"Families")); } catch (Exception) { }
                // Stored as a file path, so the folder checks below use its parent rather than the
                // path itself.
                try { Registry.SetValue(AppFullKeyName, RangeFilterKeyName, Path.Combine(commonFolder, @"RangeFilter\FamilyManagerIdFilter.idtfilt")); } catch (Exception) { }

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
            /// Returns true if the range filter folder is present in the file system.
            /// </summary>
            public static bool ExistsRangeFilterFolder() { return !string.IsNullOrEmpty(RangeFilterFilePath) && Directory.Exists(Directory.GetParent(RangeFilterFilePath).FullName); }

            /// <summary>
            /// Creates all the folders if they do not exist in the file system.
            /// </summary>
            public static void CreateAllFolders()
            {
                // Each result is discarded, so a failure is only visible through the Exists
                // methods or by calling the creators one by one.
                CreateDatabaseFolder();
                CreateImagesFolder();
                CreateFamiliesFolder();
                CreateRangeFilterFolder();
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
            /// Creates the range filter folder if it doesn't exist in the file system.
            /// </summary>
            public static bool CreateRangeFilterFolder() { return !string.IsNullOrEmpty(RangeFilterFilePath) && CreateFolder(Directory.GetParent(RangeFilterFilePath).FullName); }

            /// <summary>
            /// Creates a folder in the file system.
            /// </summary>
            /// <param name="path">The full folder path.</param>
            /// <returns>Returns true if the folder exists or has been created.</returns>
            private static bool CreateFolder(string path)
            {
                // The callers pass no null or empty file path to GetParent, which would throw; at a
                // root it returns null, which makes .FullName throw; this method takes no file path.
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
