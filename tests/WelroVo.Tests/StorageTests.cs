/*
 * Exercises the script database and the library manager against real files on disk. The database
 * tests open and close DatabaseMainConnection on a fresh folder and then read the SQLite file
 * directly. They check that its user_version ends at 11 whether the file was new, already current,
 * or stamped with another version. A small IVsHierarchy implementation lets the library manager
 * walk projects of script files as if the IDE had opened them, with results read back from the
 * shared Project.Instance. The last test checks the queue's first-in, first-out order.
 */
using System;
using System.Data.SQLite;
using System.IO;
using LORVIVIO.WelroVo;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using WelroVo.Project.Library;
using Xunit;

namespace WelroVo.Tests
{
    public class StorageTests
    {
        /// <summary>
        /// Opens a new connection for each statement and returns the first column of the first row;
        /// SQLite creates the file if it does not exist, which the rebuild test relies on to make
        /// an old database.
        /// </summary>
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
            // Opening the name Scripts in dir must produce Scripts.sqlite stamped with version 11.
            Assert.Equal(11, UserVersion(file));

            // A second open loads the saved tables, rows included, instead of creating them again.
            Execute(file, "INSERT INTO metaData DEFAULT VALUES");
            var again = new DatabaseMainConnection();
            again.Open(dir, "Scripts");
            again.Close();
            Assert.Equal(11, UserVersion(file));
            // The row inserted between the two opens is still there, so the second open kept the
            // existing table.
            Assert.Equal(1L, Execute(file, "SELECT COUNT(*) FROM metaData"));
        }

        [Fact]
        public void DatabaseOfAnotherVersionIsRebuilt()
        {
            var dir = TestFiles.NewFolder();
            var file = Path.Combine(dir, "Old.sqlite");
            // Setting user_version alone creates an empty file stamped 7, which Open must not keep
            // as it is.
            Execute(file, "PRAGMA user_version = 7");

            var db = new DatabaseMainConnection();
            db.Open(dir, "Old");
            db.Close();
            // After the rebuild, the same file carries version 11.
            Assert.Equal(11, UserVersion(file));
        }

        /// <summary>
        /// A project as the IDE hands it in: the root is the project, its children the script files.
        /// </summary>
        class ScriptHierarchy : IVsHierarchy
        {
            /// <summary>
            /// Each instance gets its own folder from TestFiles.NewFolder, which holds its script
            /// files.
            /// </summary>
            readonly string _dir, _name;
            readonly string[] _files;

            public ScriptHierarchy(string name, params string[] files)
            {
                _dir = TestFiles.NewFolder();
                _name = name;
                // _files holds full paths, and item ids are indices into it, so GetCanonicalName
                // returns an entry directly.
                _files = Array.ConvertAll(files, file => Path.Combine(_dir, file));
                foreach (var file in _files)
                    File.WriteAllText(file, "SCRIPT\nENDSCRIPT\n");
            }

            public string Dir => _dir;
            public string[] Files => _files;

            /// <summary>
            /// Item ids follow the order of the files: the root's first child is 0, and each item's
            /// next sibling, like every other property not handled here, is itemid + 1 until it
            /// passes the last file, which yields VSITEMID_NIL. With two files, root gives 0, item
            /// 0 gives 1, and item 1 gives NIL because 2 is not below the length.
            /// </summary>
            public int GetProperty(uint itemid, int propid, out object pvar)
            {
                uint child = itemid == VSConstants.VSITEMID_ROOT ? 0 : itemid + 1;
                switch (propid)
                {
                    case (int)__VSHPROPID.VSHPROPID_Name: pvar = _name; break;
                    case (int)__VSHPROPID.VSHPROPID_ProjectDir: pvar = _dir; break;
                    // Files have no children, so FirstChild is NIL for anything but the root.
                    case (int)__VSHPROPID.VSHPROPID_FirstChild: pvar = itemid == VSConstants.VSITEMID_ROOT ? 0 : unchecked((int)VSConstants.VSITEMID_NIL); break;
                    // VSITEMID_NIL is unsigned, so unchecked is needed to fit it in an int.
                    default: pvar = child < _files.Length ? (int)child : unchecked((int)VSConstants.VSITEMID_NIL); break;
                }
                return VSConstants.S_OK;
            }

            public int GetCanonicalName(uint itemid, out string pbstrName)
            {
                // The root's canonical name is a .scproj path in the project folder; any other id
                // indexes _files.
                pbstrName = itemid == VSConstants.VSITEMID_ROOT ? Path.Combine(_dir, _name + ".scproj") : _files[itemid];
                return VSConstants.S_OK;
            }

            /// <summary>
            /// Each member from here on throws, so a call to any of them fails the test.
            /// </summary>
            public int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp) => throw new NotImplementedException();
            public int GetSite(out Microsoft.VisualStudio.OLE.Interop.IServiceProvider ppSP) => throw new NotImplementedException();
            public int QueryClose(out int pfCanClose) => throw new NotImplementedException();
            public int Close() => throw new NotImplementedException();
            public int GetGuidProperty(uint itemid, int propid, out Guid pguid) => throw new NotImplementedException();
            public int SetGuidProperty(uint itemid, int propid, ref Guid rguid) => throw new NotImplementedException();
            public int SetProperty(uint itemid, int propid, object var) => throw new NotImplementedException();
            public int GetNestedHierarchy(uint itemid, ref Guid iidHierarchyNested, out IntPtr ppHierarchyNested, out uint pitemidNested) => throw new NotImplementedException();
            public int ParseCanonicalName(string pszName, out uint pitemid) => throw new NotImplementedException();
            public int AdviseHierarchyEvents(IVsHierarchyEvents pEventSink, out uint pdwCookie) => throw new NotImplementedException();
            public int UnadviseHierarchyEvents(uint dwCookie) => throw new NotImplementedException();
            public int Unused0() => throw new NotImplementedException();
            public int Unused1() => throw new NotImplementedException();
            public int Unused2() => throw new NotImplementedException();
            public int Unused3() => throw new NotImplementedException();
            public int Unused4() => throw new NotImplementedException();
        }

        [Fact]
        public void ProjectsOfTheSolutionFeedTheModelAndShareOneDatabase()
        {
            var service = new WelroVoLibraryManager(new WelroVoLibrary());
            var first = new ScriptHierarchy("first", "a.sc", "a.sch");
            var second = new ScriptHierarchy("second", "b.sc");

            // Opening both projects must load each of their files, the .sch file included, into
            // the shared Project.Instance.
            service.OnAfterOpenProject(first, 0);
            service.OnAfterOpenProject(second, 0);
            SourceFile file;
            foreach (var path in new[] { first.Files[0], first.Files[1], second.Files[0] })
                Assert.True(LORVIVIO.WelroVo.Project.Instance.GetSourceFileFromFilePath(path, out file));

            service.OnBeforeCloseProject(first, 0);
            service.OnBeforeCloseProject(second, 0);
            // Once both projects and then the solution have closed, their files must no longer be
            // found in the model.
            service.OnAfterCloseSolution(null);
            Assert.False(LORVIVIO.WelroVo.Project.Instance.GetSourceFileFromFilePath(first.Files[0], out file));
            Assert.False(LORVIVIO.WelroVo.Project.Instance.GetSourceFileFromFilePath(second.Files[0], out file));
            // Only the first opened project's folder holds a database, named after that project;
            // none is written beside the second.
            Assert.Equal(11, UserVersion(Path.Combine(first.Dir, "first.sqlite")));
            Assert.False(File.Exists(Path.Combine(second.Dir, "second.sqlite")));
        }

        [Fact]
        public void QueueKeepsOrderAndAnswersDefaultWhenEmpty()
        {
            var queue = new LockFreeQueue<string>();
            // An empty queue answers null, the default for string, rather than throwing.
            Assert.Null(queue.Dequeue());
            queue.Enqueue("a");
            queue.Enqueue("b");
            Assert.Equal("a", queue.Dequeue());
            Assert.Equal("b", queue.Dequeue());
            Assert.Null(queue.Dequeue());
        }
    }
}
