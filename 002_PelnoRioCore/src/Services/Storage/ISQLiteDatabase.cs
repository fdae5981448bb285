using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SQLite;

namespace PelnoRio.Core.Services.Storage
{
    /// <summary>
    /// Runs operations on the shared local SQLite connection, one at a time, for the current user
    /// and domain.
    /// </summary>
    [MvvmCross.PreserveAttribute(AllMembers = true)]
    public interface ISQLiteDatabase
    {
        string DatabaseUserId { get; }

        string DatabaseDomain { get; }

        Task RunInSQLiteContextAsync(Func<SQLiteAsyncConnection, Task> operation,
                                     [CallerMemberName] string tag = "");

        Task<T> RunInSQLiteContextAsync<T>(Func<SQLiteAsyncConnection, Task<T>> operation,
                                           [CallerMemberName] string tag = "");
    }
}
