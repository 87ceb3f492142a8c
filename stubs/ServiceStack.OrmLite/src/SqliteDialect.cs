// Stand-in for ServiceStack.OrmLite's SqliteDialect.Provider, written from the callers in 012. It works over
// Microsoft.Data.Sqlite.Core 10.0.8 with SQLitePCLRaw.config.e_sqlite3 3.0.5 and the e_sqlite3 builds (SQLite 3.53.4)
// of the NuGet package "SQLite". The project copies those builds for linux-x64, linux-arm64, win-x86, win-x64 and
// win-arm64 to runtimes/<rid>/native/ of every output that references it; before the first connection the library
// for the running process (operating system and architecture) is loaded from there, so one AnyCPU build runs
// under Mono on x86-64 and arm64 and on the .NET Framework on Windows, without a RuntimeIdentifier.
// The connection string keywords "Version" and "Password" (System.Data.SQLite's) are dropped: Microsoft.Data.Sqlite
// does not know "Version", and e_sqlite3 has no encryption, so the database file is not encrypted. Connection
// pooling is turned off, as in System.Data.SQLite, so a closed connection leaves the file free.
using System;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Data.Sqlite;

namespace ServiceStack.OrmLite
{
    public static class SqliteDialect
    {
        public static SqliteOrmLiteDialectProvider Provider { get; } = new SqliteOrmLiteDialectProvider();
    }

    /// <summary>
    /// Opens SQLite connections and converts values between model properties and columns.
    /// </summary>
    public class SqliteOrmLiteDialectProvider
    {
        internal SqliteOrmLiteDialectProvider()
        {
            LoadNativeLibrary();
        }

        internal SqliteConnection CreateConnection(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            builder.Remove("Version");
            builder.Remove("Password");
            // Closing a connection closes the file, so the caller can delete it afterwards.
            builder["Pooling"] = false;
            return new SqliteConnection(builder.ConnectionString);
        }

        internal static string GetColumnType(Type propertyType)
        {
            return propertyType == typeof(int) || propertyType == typeof(long) || propertyType == typeof(bool) ? "INTEGER" : "TEXT";
        }

        /// <summary>
        /// Enums are stored by name; an untyped (object) value as invariant text, which reads back as a string.
        /// </summary>
        internal static object ToDbValue(object value, Type propertyType)
        {
            if (value == null)
                return DBNull.Value;
            if (propertyType.IsEnum)
                return Enum.ToObject(propertyType, value).ToString();
            if (propertyType == typeof(object))
                return value is DateTime dateTime ? dateTime.ToString("o", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
            return value;
        }

        internal static object FromDbValue(object value, Type propertyType)
        {
            if (propertyType.IsEnum)
                return value is string name ? Enum.Parse(propertyType, name) : Enum.ToObject(propertyType, value);
            if (propertyType == typeof(object))
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            return Convert.ChangeType(value, propertyType, CultureInfo.InvariantCulture);
        }

        #region Native library

        private static void LoadNativeLibrary()
        {
            var isWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
            var rid = (isWindows ? "win-" : "linux-") + RuntimeInformation.ProcessArchitecture.ToString().ToLowerInvariant();
            var directory = Path.GetDirectoryName(new Uri(typeof(SqliteOrmLiteDialectProvider).Assembly.CodeBase).LocalPath);
            var path = Path.Combine(directory, "runtimes", rid, "native", isWindows ? "e_sqlite3.dll" : "libe_sqlite3.so");
            // Once loaded, the provider's DllImport("e_sqlite3") finds it by its module name; without the file the
            // ordinary library search is left to find one.
            if (!File.Exists(path))
                return;
            if (isWindows)
                LoadLibraryW(path);
            else
                dlopen(path, RTLD_NOW);
        }

        private const int RTLD_NOW = 2;

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadLibraryW(string path);

        [DllImport("libdl.so.2")]
        private static extern IntPtr dlopen(string path, int mode);

        #endregion
    }
}
