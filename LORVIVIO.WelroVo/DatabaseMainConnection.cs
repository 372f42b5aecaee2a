/*
 * Keeps the working database in a shared-cache in-memory SQLite connection and mirrors it to a
 * .sqlite file on disk. Open points the file path at the project. It then either copies a file
 * with the matching user_version into memory, or builds the schema from scratch with InitDatabase.
 * Save and Close copy the memory database back over the file with the backup API. One lock object
 * serializes Open, Save and Close, and the _isOpen flag makes a repeated Open, or a Save or Close
 * before Open, do nothing.
 */
namespace LORVIVIO.WelroVo {
    using System;
    using System.IO;
    using System.Data.SQLite;

    public class DatabaseMainConnection
    {
        /// <summary>
        /// Static, so every instance shares this path; each Open overwrites it, and Save and Close
        /// write to whatever path the latest Open set.
        /// </summary>
        static string _databaseFile = "IntellisenseDatabase.sqlite";
        const long _databaseVersion = 11;

        SQLiteConnection    _dbConnection;
        Object              _dbLock;
        Boolean             _isOpen;

        public DatabaseMainConnection()
        {
            // The in-memory database lives only while a connection to it stays open, so closing
            // _dbConnection discards everything not yet saved.
            String connectionString = "FullUri=file::memory:?cache=shared;Version=3;PRAGMA journal_mode=WAL;";
            _dbConnection           = new SQLiteConnection(connectionString);
            _dbLock                 = new Object();
            _isOpen                 = false;
        }

        /// <summary>
        /// Disposes the connection without saving, so data reaches disk only if Save or Close ran
        /// first.
        /// </summary>
        ~DatabaseMainConnection()
        {
            _dbConnection.Dispose();
            _dbConnection = null;
        }

        public void Open(string filePath, string projectName)
        {
            lock (_dbLock)
            {
                if (_isOpen)
                {
                    return;
                }

                // Opened first so the backup below has a target database.
                _dbConnection.Open();

                try
                {
                    // Example: filePath "C:\work" and projectName "Game.v2" give
                    // "C:\work\Game.sqlite", since ChangeExtension replaces only the last
                    // extension.
                    _databaseFile            = Path.ChangeExtension(Path.Combine(filePath, projectName), ".sqlite");

                    String connectionString  = GetConnectionString();
                    Boolean snapshotLoaded   = false;

                    if (File.Exists(_databaseFile))
                    {
                        using (SQLiteConnection fileConnection = new SQLiteConnection(connectionString))
                        {
                            fileConnection.Open();
                            // A version mismatch skips the copy, which leaves memory empty for
                            // InitDatabase.
                            if (this.CheckVersion(fileConnection))
                            {
                                // Copies the whole file into memory, schema included, so it must not be
                                // created again.
                                fileConnection.BackupDatabase(_dbConnection, "main", "main", -1, null, 0);
                                snapshotLoaded = true;
                            }
                            fileConnection.Close();
                        }
                    }

                    if (!snapshotLoaded)
                    {
                        InitDatabase();
                    }
                }
                catch
                {
                    // A failed open leaves the connection closed, so the next Open starts afresh.
                    _dbConnection.Close();
                    throw;
                }

                // Set only after loading or schema creation succeeds; an exception leaves it
                // false.
                _isOpen = true;
            }
        }

        public void Save()
        {
            lock(_dbLock)
            {
                if (!_isOpen)
                {
                    return;
                }

                SaveInternal();
            }
        }

        public void Close()
        {
            lock (_dbLock)
            {
                if (!_isOpen)
                {
                    return;
                }

                SaveInternal();

                _dbConnection.Close();
                _isOpen = false;
            }
        }

        /// <summary>
        /// Copies every page of the memory database (-1 means all at once) onto the file's main
        /// database, replacing its previous contents. Callers already hold _dbLock.
        /// </summary>
        private void SaveInternal()
        {
            String connectionString = GetConnectionString();
            using (SQLiteConnection fileConnection = new SQLiteConnection(connectionString))
            {
                fileConnection.Open();
                _dbConnection.BackupDatabase(fileConnection, "main", "main", -1, null, 0);
                fileConnection.Close();
            }
        }

        private String GetConnectionString()
        {
            return String.Format("Data Source={0};Version=3;PRAGMA journal_mode=WAL;", _databaseFile);
        }

        /// <summary>
        /// Expects an empty, open memory database. Tables and triggers are created without IF NOT
        /// EXISTS, so a second call on the same database throws, and the uncommitted transaction is
        /// rolled back when disposed.
        /// </summary>
        public void InitDatabase()
        {
            using (SQLiteCommand pragmaCmd = new SQLiteCommand(_dbConnection))
            {
                pragmaCmd.CommandText = "PRAGMA cache_size = 200000";
                pragmaCmd.ExecuteNonQuery();

                pragmaCmd.CommandText = "PRAGMA synchronous=OFF";
                pragmaCmd.ExecuteNonQuery();

                pragmaCmd.CommandText = "PRAGMA count_changes=OFF";
                pragmaCmd.ExecuteNonQuery();
            }

            using (SQLiteTransaction transaction = _dbConnection.BeginTransaction())
            {
                using (SQLiteCommand createCommand = new SQLiteCommand(_dbConnection))
                {
                    // Written so that CheckVersion accepts the saved file on a later Open.
                    createCommand.CommandText = String.Format("PRAGMA user_version = {0}", _databaseVersion);
                    createCommand.ExecuteNonQuery();

                    createCommand.CommandText = @"CREATE TABLE declarations (file INTEGER, typeName TEXT, identifier TEXT, native INTEGER, description TEXT, 
                                            startLine INTEGER, startIndex INTEGER, endLine INTEGER, endIndex INTEGER, declarationType INTEGER)";
                    createCommand.ExecuteNonQuery();

                    createCommand.CommandText = @"CREATE TABLE parameters(type TEXT, identifier TEXT, paramIndex INTEGER, functionId INTEGER)";
                    createCommand.ExecuteNonQuery();

                    createCommand.CommandText = @"CREATE TABLE identifiers (file INTEGER, identifier TEXT,
                                            startLine INTEGER, startIndex INTEGER, endLine INTEGER, endIndex INTEGER)";
                    createCommand.ExecuteNonQuery();

                    createCommand.CommandText = @"CREATE TABLE structMembers (file INTEGER, structName TEXT, structMemberName TEXT, typeName TEXT, description TEXT,
                                            startLine INTEGER, startIndex INTEGER, endLine INTEGER, endIndex INTEGER)";
                    createCommand.ExecuteNonQuery();

                    createCommand.CommandText = "CREATE TABLE files (fileIndex INTEGER UNIQUE, file TEXT, modified DATETIME)";
                    createCommand.ExecuteNonQuery();

                    createCommand.CommandText = "CREATE TABLE fileUsing (file INTEGER, usingFile INTEGER)";
                    createCommand.ExecuteNonQuery();

                    createCommand.CommandText = "CREATE TABLE metaData (tableName TEXT UNIQUE, lastInserted INTEGER)";
                    createCommand.ExecuteNonQuery();

                    // Deleting a declaration also removes its parameters, whose functionId holds
                    // the declaration's rowid.
                    createCommand.CommandText = @"CREATE TRIGGER deletedDeclaration AFTER DELETE ON declarations
                                            BEGIN
                                                DELETE from parameters WHERE functionId = old.rowid;
                                            END;";
                    createCommand.ExecuteNonQuery();

                    // metaData.tableName is UNIQUE, so INSERT OR REPLACE keeps one row per table,
                    // holding the rowid of the latest declaration insert.
                    createCommand.CommandText = @"CREATE TRIGGER insertedDeclaration AFTER INSERT ON declarations
                                            BEGIN
                                                INSERT OR REPLACE INTO metaData (tableName, lastInserted) VALUES('declarations', (SELECT last_insert_rowid()));
                                            END;";
                    createCommand.ExecuteNonQuery();
                }

                transaction.Commit();
            }
        }

        private Boolean CheckVersion(SQLiteConnection connection)
        {
            Int64 version = 0;
            string selectStatement = "PRAGMA user_version";

            using (SQLiteCommand callCommand = new SQLiteCommand(selectStatement, connection))
            {
                using (SQLiteDataReader reader = callCommand.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        version = (Int64)reader["user_version"];
                    }
                }
            }

            if (version != _databaseVersion)
            {
                return false;
            }

            return true;
        }
    }
}
