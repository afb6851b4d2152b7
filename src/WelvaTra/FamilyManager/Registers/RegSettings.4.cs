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
        internal static class MeasureTools
        {
            #region System Registry Settings

            #region Const registry folder locations

            private const string CompanyName = nameof(WelvaTra);
            /// <summary>
            /// Distinct AppName keeps this tool's key and data folder separate from its siblings
            /// under WelvaTra.
            /// </summary>
            private const string AppName = "WelvaTra Measure Tools";
            private const string AppSubKeyName = @"SOFTWARE\" + CompanyName + @"\" + AppName;
            private const string AppFullKeyName = @"HKEY_CURRENT_USER\" + @"SOFTWARE\" + CompanyName + @"\" + AppName;

            private const string DatabaseKeyName = "DatabaseFilePath";
            #endregion

            /// <summary>
            /// Full database file path.
            /// </summary>
            public static string DatabaseFilePath { get; set; }

            /// <summary>
            /// Load application parameters from windows registry.
            /// </summary>
            public static void LoadSettings()
            {
                try
                {
                    // Defaults are written only when the key is missing entirely; the key handle
                    // is disposed when this block ends.
                    using RegistryKey key = Registry.CurrentUser.OpenSubKey(AppSubKeyName);
                    // ResetSettings reloads only once the key exists, so a key that can never be
                    // created does not make the two recurse without end.
                    if (key == null) ResetSettings();
                }
                catch (Exception) { }

                try { DatabaseFilePath = Registry.GetValue(AppFullKeyName, DatabaseKeyName, null) as string; } catch (Exception) { }
            }

            /// <summary>
            /// Writes the member DatabaseFilePath to the windows registry.
            /// </summary>
            public static void SaveSettings()
            {
                // Null is stored as "", so after a round trip DatabaseFilePath is empty, not null.
                try { Registry.SetValue(AppFullKeyName, DatabaseKeyName, DatabaseFilePath ?? ""); } catch (Exception) { }
            }

            /// <summary>
            /// Create new registers for parameters.
            /// </summary>
            private static void ResetSettings()
            {
                string commonFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), CompanyName + @"\" + AppName);

                // Gives ...\WelvaTra Measure Tools\Database\WelvaTra Measure Tools.db; no folder
                // is created here.
                try { Registry.SetValue(AppFullKeyName, DatabaseKeyName, Path.Combine(commonFolder, @"Database\" + AppName + ".db")); } catch (Exception) { }

                // Reload after set values, if they could be written
                using RegistryKey key = Registry.CurrentUser.OpenSubKey(AppSubKeyName);
                if (key != null) LoadSettings();
            }

            #endregion
        }
    }
}
