using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DraneRex.Shared.Config;
using DraneRex.Shared.Models;
using SQLite;

namespace DraneRex.Shared.Helpers
{
    /// <summary>
    /// sqlite-net access to the content and user-data databases. Queries run on the thread pool
    /// with plain connections, so no main thread or synchronisation context is needed; one lock
    /// serialises every use of the kept-open connections.
    /// </summary>
    public static class DatabaseManager
    {
        private static readonly Dictionary<DataBaseType, string> _databasePaths = new Dictionary<DataBaseType, string>();
        private static readonly Dictionary<DataBaseType, SQLiteConnection> _openConnections = new Dictionary<DataBaseType, SQLiteConnection>();
        private static readonly List<DatabaseQuery> _queryList = new List<DatabaseQuery>();
        private static readonly object _databaseLock = new object();

        public static void SetDatabasePath(DataBaseType dataBaseType, string path)
        {
            lock (_databaseLock)
            {
                _databasePaths[dataBaseType] = path;
            }
        }

        /// <summary>
        /// Closes any connection left open, so the next query opens the file at its current path.
        /// Nothing is opened here: the files are only copied in when loading starts.
        /// </summary>
        public static void InitiDictionary()
        {
            lock (_databaseLock)
            {
                foreach (SQLiteConnection connection in _openConnections.Values)
                {
                    connection.Close();
                }
                _openConnections.Clear();
            }
        }

        public static string GetDbTableName(DbTable table)
        {
            return table.ToString();
        }

        /// <summary>
        /// Opens without the create flag, so a missing file fails rather than becoming an empty
        /// database.
        /// </summary>
        private static SQLiteConnection _OpenConnection(DataBaseType dataBaseType)
        {
            return new SQLiteConnection(_databasePaths[dataBaseType], SQLiteOpenFlags.ReadWrite);
        }

        private static SQLiteConnection _GetOpenConnection(DataBaseType dataBaseType)
        {
            if (!_openConnections.TryGetValue(dataBaseType, out SQLiteConnection connection))
            {
                connection = _OpenConnection(dataBaseType);
                _openConnections[dataBaseType] = connection;
            }
            return connection;
        }

        /// <summary>
        /// Queries on a connection that stays open for later calls.
        /// </summary>
        public static Task<List<T>> GetFromOpenDatabaseAsync<T>(DataBaseType dataBaseType, string query) where T : new()
        {
            return Task.Run(() =>
            {
                lock (_databaseLock)
                {
                    return _GetOpenConnection(dataBaseType).Query<T>(query);
                }
            });
        }

        /// <summary>
        /// Opens its own connection for the one query and closes it again.
        /// </summary>
        public static Task<List<T>> GetFromDatabaseAsync<T>(DataBaseType dataBaseType, string query) where T : new()
        {
            return Task.Run(() =>
            {
                string path;
                lock (_databaseLock)
                {
                    path = _databasePaths[dataBaseType];
                }
                using (SQLiteConnection connection = new SQLiteConnection(path, SQLiteOpenFlags.ReadWrite))
                {
                    return connection.Query<T>(query);
                }
            });
        }

        public static Task CloseDatabase(DataBaseType dataBaseType)
        {
            return Task.Run(() =>
            {
                lock (_databaseLock)
                {
                    if (_openConnections.TryGetValue(dataBaseType, out SQLiteConnection connection))
                    {
                        connection.Close();
                        _openConnections.Remove(dataBaseType);
                    }
                }
            });
        }

        public static void AddSingleDatabaseQueryToList(DatabaseQuery query)
        {
            lock (_queryList)
            {
                _queryList.Add(query);
            }
        }

        public static void AddDatabaseQueriesToList(List<DatabaseQuery> queries)
        {
            lock (_queryList)
            {
                _queryList.AddRange(queries);
            }
        }

        public static int QueryListCount()
        {
            lock (_queryList)
            {
                return _queryList.Count;
            }
        }

        /// <summary>
        /// Every queued write targets the user data, so the queue runs, in order, on the SAVE_DATA
        /// connection; as one transaction unless the debug settings turn that off. The queue is
        /// taken and emptied first, so a failed batch is not run again; false means it was rolled
        /// back.
        /// </summary>
        public static Task<bool> ExecuteAsyncDatabaseQueryList()
        {
            List<DatabaseQuery> queries;
            lock (_queryList)
            {
                queries = new List<DatabaseQuery>(_queryList);
                _queryList.Clear();
            }
            return Task.Run(() =>
            {
                lock (_databaseLock)
                {
                    SQLiteConnection connection = _GetOpenConnection(DataBaseType.SAVE_DATA);
                    try
                    {
                        if (MainConfig.Debug.IsDataSavedAsTransaction)
                        {
                            connection.RunInTransaction(() => _ExecuteQueries(connection, queries));
                        }
                        else
                        {
                            _ExecuteQueries(connection, queries);
                        }
                        return true;
                    }
                    catch (SQLiteException)
                    {
                        return false;
                    }
                }
            });
        }

        private static void _ExecuteQueries(SQLiteConnection connection, List<DatabaseQuery> queries)
        {
            for (int i = 0; i < queries.Count; i++)
            {
                connection.Execute(queries[i].Query, queries[i].Args);
            }
        }
    }
}
