using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Linq;

internal static class AssemblyUtils
{
    private static bool? _isDesignMode;

    /// <summary>
    /// Gets a value indicating whether we are in design mode.
    /// </summary>
    /// <value><c>true</c> if this instance is design mode; otherwise, <c>false</c>.</value>
    private static bool IsDesignMode
    {
        get
        {
            if (_isDesignMode.HasValue)
            {
                // Return from cache
                return _isDesignMode.Value;
            }
            
            string processName = Process.GetCurrentProcess().ProcessName;
            _isDesignMode = Array.Exists(VsProcessNames, t => String.Equals(t, processName, StringComparison.OrdinalIgnoreCase));
            return _isDesignMode.Value;
        }
    }

    // The names of the VS processes that can run the designer
    private static readonly string[] VsProcessNames = { "devenv", "VCSExpress", "VBExpress", "WDExpress" };

    private static Assembly _executingAssembly;
    /// <summary>
    /// Gets the executing assembly
    /// </summary>
    internal static Assembly ExecutingAssembly
    {
        get { return _executingAssembly ?? (_executingAssembly = Assembly.GetExecutingAssembly()); }
    }

    private static Assembly _entryAssembly;
    /// <summary>
    /// Gets the entry assembly
    /// </summary>
    internal static Assembly EntryAssembly
    {
        get { return _entryAssembly ?? (_entryAssembly = Assembly.GetEntryAssembly()); }
    }

    /// <summary>
    /// Gets the application's title
    /// </summary>
    internal static string ApplicationTitle
    {
        get
        {
            if (IsDesignMode)
            {
                return "DesignMode_ApplicationTitle";
            }

            var assemblyTitleAttribute =
#if !DEBUG
                GetAssemblyAttribute<AssemblyTitleAttribute>(EntryAssembly);
#else
                GetAssemblyAttribute<AssemblyTitleAttribute>();
#endif

            string title = assemblyTitleAttribute != null ? assemblyTitleAttribute.Title : null;
            if (string.IsNullOrEmpty(title))
            {
                // If the title is missing, use the name of the executable
                title = EntryAssembly.GetName().Name;
            }
            return title;
        }
    }

    /// <summary>
    /// Gets the application's description
    /// </summary>
    internal static string ApplicationDescription
    {
        get
        {
            if (IsDesignMode)
            {
                return "DesignMode_ApplicationDescription";
            }
            
            var assemblyDescriptionAttribute =
#if !DEBUG
                GetAssemblyAttribute<AssemblyDescriptionAttribute>(EntryAssembly);
#else
                GetAssemblyAttribute<AssemblyDescriptionAttribute>();
#endif

            string description = assemblyDescriptionAttribute != null ? assemblyDescriptionAttribute.Description : null;
            if (string.IsNullOrEmpty(description))
            {
                // If the description is missing, use the name of the executable
                description = EntryAssembly.GetName().Name;
            }
            return description;
        }
    }

    private static string _assemblyVersion;
    internal static string AssemblyVersion
    {
        get
        {
            if (_assemblyVersion != null)
            {
                // Return from cache
                return _assemblyVersion;
            }

            var assShortVersion = ExecutingAssembly.GetName().Version;
            return _assemblyVersion = $"{assShortVersion.Major}.{assShortVersion.Minor}.{assShortVersion.Build}.{assShortVersion.Revision}";
        }
    }

    private static string _applicationCopyright;
    /// <summary>
    /// Gets the application's copyright notice
    /// </summary>
    internal static string ApplicationCopyright
    {
        get
        {
            if (IsDesignMode)
            {
                return "DesignMode_ApplicationCopyright";
            }

            if (_applicationCopyright != null)
            {
                // Return from cache
                return _applicationCopyright;
            }

            var copyrightAttribute = 
#if DEBUG
                GetAssemblyAttribute<AssemblyCopyrightAttribute>();
#else
                GetAssemblyAttribute<AssemblyCopyrightAttribute>((Assembly)null);
#endif

            string copyright = copyrightAttribute != null ? copyrightAttribute.Copyright : null;
            if (string.IsNullOrEmpty(copyright))
            {
                // If the copyright notice is missing, return an empty string
                copyright = string.Empty;
            }
            return _applicationCopyright = copyright;
        }
    }

    private static string _releaseDate;
    /// <summary>
    /// Gets the release date/time of this application
    /// </summary>
    internal static string ReleaseDate { get { return _releaseDate ?? (_releaseDate = RetrieveLinkerTimestamp(ExecutingAssembly.Location)); } }

    /// <summary>
    /// Gets the custom attribute of the specified type
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="assembly"></param>
    /// <returns></returns>
    private static T GetAssemblyAttribute<T>(Assembly assembly = null) where T : Attribute
    {
        return (T)(assembly ?? Assembly.GetEntryAssembly()).GetCustomAttributes(typeof(T), false).FirstOrDefault();
    }

    /// <summary>
    /// Gets the custom attribute of the specified type, retrieves the specified property value
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="value"></param>
    /// <returns></returns>
    internal static string GetAssemblyAttribute<T>(Func<T, string> value) where T : Attribute
    {
        var attribute = (T)Attribute.GetCustomAttribute(AssemblyUtils.ExecutingAssembly, typeof(T));
        if (value == null)
        {
            return null;
        }
        return value(attribute);
    }
    
// ReSharper disable once InconsistentNaming
    private static string RetrieveLinkerTimestamp(string filePath)
    {
        try
        {
            byte[] b = new byte[2048];

            using(var s = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                s.Read(b, 0, 2048);
            }

            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0)
                .AddSeconds(BitConverter.ToInt32(b, BitConverter.ToInt32(b, 60) + 8));
            return dt.AddHours(TimeZone.CurrentTimeZone.GetUtcOffset(dt).Hours).ToShortDateString();
        }
        catch (Exception)
        {
            return "n/a";
        }
    }

    // ReSharper disable once InconsistentNaming
    internal static DateTime GetBuildDateFromResourceString(string value)
    {
        try
        {
            DateTime dt;

            // Check for a "yyyy-MM-dd" string
            if (DateTime.TryParseExact(value, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt))
            {
                return dt;
            }
            // Check for general DateTime formats and parse just the date part
            if (DateTime.TryParse(value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt))
            {
                return dt;
            }
            if (DateTime.TryParse(value, out dt))
            {
                return dt;
            }
        }
        catch (Exception)
        {
            // ignore
        }
        return new DateTime(2020, 1, 1);
    }
}
