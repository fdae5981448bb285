/*
 * Maps model types and properties to the SQLite table and column names sqlite-net uses, and reads
 * and writes the database's user_version, which SQLiteDatabase uses as its schema version.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using SQLite;

namespace PelnoRio.Core.Services.Storage
{
    [MvvmCross.PreserveAttribute(AllMembers = true)]
    public static class SQLiteExtensions
    {
        public static string GetTableName<T>()
        {
            return GetTableName(typeof(T));
        }

        /// <summary>
        /// Uses the Table attribute's name when the type or a base type carries one, and the plain
        /// type name otherwise.
        /// </summary>
        public static string GetTableName(this Type self)
        {
            var attr = self.GetCustomAttributes(typeof(TableAttribute), true).FirstOrDefault() as TableAttribute;
            if (attr == null)
                return self.Name;
            else
                return attr.Name;
        }

        public static Task SetVersionAsync(this SQLiteAsyncConnection self, int version)
        {
            return self.ExecuteAsync($"PRAGMA user_version = {version};");
        }

        public static Task<int> GetVersionAsync(this SQLiteAsyncConnection self)
        {
            // user_version is an integer kept in the database header; it reads as 0 until it is
            // set.
            return self.ExecuteScalarAsync<int>($"PRAGMA user_version;");
        }

        public static string GetColumnName(this PropertyInfo self)
        {
            var attr = self.GetCustomAttributes(typeof(ColumnAttribute), true).FirstOrDefault() as ColumnAttribute;
            if (attr == null)
                return self.Name;
            else
                return attr.Name;
        }
    }
}
