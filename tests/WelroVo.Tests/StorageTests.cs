using System.Data.SQLite;
using System.IO;
using LORVIVIO.WelroVo;
using Xunit;

namespace WelroVo.Tests
{
    public class StorageTests
    {
        static object Execute(string file, string sql)
        {
            using (var connection = new SQLiteConnection("Data Source=" + file + ";Version=3;"))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                    return command.ExecuteScalar();
            }
        }

        static long UserVersion(string file)
        {
            return (long)Execute(file, "PRAGMA user_version");
        }

        [Fact]
        public void DatabaseIsCreatedSavedAndLoadedAgain()
        {
            var dir = TestFiles.NewFolder();
            var file = Path.Combine(dir, "Scripts.sqlite");

            var db = new DatabaseMainConnection();
            db.Open(dir, "Scripts");
            db.Close();
            Assert.Equal(11, UserVersion(file));

            // A second open loads the saved tables, rows included, instead of creating them again.
            Execute(file, "INSERT INTO metaData DEFAULT VALUES");
            var again = new DatabaseMainConnection();
            again.Open(dir, "Scripts");
            again.Close();
            Assert.Equal(11, UserVersion(file));
            Assert.Equal(1L, Execute(file, "SELECT COUNT(*) FROM metaData"));
        }

        [Fact]
        public void DatabaseOfAnotherVersionIsRebuilt()
        {
            var dir = TestFiles.NewFolder();
            var file = Path.Combine(dir, "Old.sqlite");
            Execute(file, "PRAGMA user_version = 7");

            var db = new DatabaseMainConnection();
            db.Open(dir, "Old");
            db.Close();
            Assert.Equal(11, UserVersion(file));
        }

        [Fact]
        public void QueueKeepsOrderAndAnswersDefaultWhenEmpty()
        {
            var queue = new LockFreeQueue<string>();
            Assert.Null(queue.Dequeue());
            queue.Enqueue("a");
            queue.Enqueue("b");
            Assert.Equal("a", queue.Dequeue());
            Assert.Equal("b", queue.Dequeue());
            Assert.Null(queue.Dequeue());
        }
    }
}
