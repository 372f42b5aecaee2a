/*
 * Fails the build when two sources share a file name, since each name maps to one output file.
 * Names are compared after ToLower on the file name alone, so sources in different folders still
 * clash when their names match. Each repeat after the first is reported as its own build error
 * against that file.
 */
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WelroVo.CompilerTask
{
    public class FilenameValidationTask : Task
    {
        private string[] _sourceFiles;

        public FilenameValidationTask()
        { }
        public string[] SourceFiles
        {
            get { return _sourceFiles; }
            set
            {
                _sourceFiles = value;
            }
        }

        public override bool Execute()
        {
            if (this.SourceFiles == null)
                return true;
            HashSet<string> seenFileNames = new HashSet<string>();
            foreach (var file in this.SourceFiles)
            {
                var fileName = Path.GetFileName(file).ToLower();
                if (!seenFileNames.Contains(fileName))
                {
                    seenFileNames.Add(fileName);
                }
                else
                {
                    var args = new BuildErrorEventArgs("Validation",
                        "CS1026",
                        file,
                        1,
                        1,
                        0,
                        0,
                        "A duplicate filename '{0}' has been detected. This will result in the sco file being overwritten in the output directory.",
                        "http://msdn.microsoft.com/en-us/library/vstudio/tc5zwdf7(v=vs.120).aspx",
                        "WelroVo Compiler",
                        DateTime.Now,
                        fileName);

                    BuildEngine4.LogErrorEvent(args);
                    System.Threading.Thread.Sleep(100);
                }
            }

            // Example: a\X.sc and b\x.sc leave one name in the set against two sources, so the
            // result is false.
            return seenFileNames.Count == this.SourceFiles.Length;

        }
    }
}
