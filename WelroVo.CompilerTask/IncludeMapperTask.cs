/*
 * Builds the static DependencyCreatorTask.Mapper, which must exist before DependencyCreatorTask
 * resolves USING names. Any previous map is replaced, then each ';'-separated entry of
 * IncludeDirectories is searched in order and every matching file name is mapped to a .d path
 * under OutputPath.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Build.Utilities;

namespace WelroVo.CompilerTask
{
    public class IncludeMapperTask : Task
    {
        private string _includeDirectories;

        private string _outputPath;
        private string[] _sourceFiles;

        public IncludeMapperTask()
        {

        }

        public string IncludeDirectories
        {
            get { return _includeDirectories; }
            set { _includeDirectories = value; }
        }

        public string[] SourceFiles
        {
            get { return _sourceFiles; }
            set { _sourceFiles = value; }
        }

        public string SelectedFilesOne
        {
            get; set;
        }

        public string OutputPath
        {
            get { return _outputPath; }
            set { _outputPath = value; }
        }

        public override bool Execute()
        {
            bool success;
            try
            {
                DependencyCreatorTask.sw = Stopwatch.StartNew();
                DependencyCreatorTask.Mapper = new Dictionary<string, string>();

                // Directories are separated by ';'. Null or nonexistent entries throw, making the
                // task log the error and return false.
                foreach (var dir in this.IncludeDirectories.Split(';'))
                {
                    // Only the top folder is searched, with the pattern *.sc?; entries are
                    // trimmed, but an empty one, as from a trailing ';', makes GetFiles throw.
                    var includeFiles = System.IO.Directory.GetFiles(dir.Trim(), "*.sc?");

                    // track for later
                    foreach (var includeFile in includeFiles)
                    {
                        var key = Path.GetFileName(includeFile);
                        // The first directory holding a name wins, so directory order sets
                        // precedence. Example: inc\defs.sch gives key defs.sch and value
                        // OutputPath\defs.d.
                        if (!DependencyCreatorTask.Mapper.ContainsKey(key))
                        {
                            var outputDependencyFile = Path.Combine(this.OutputPath, key);
                            outputDependencyFile = Path.ChangeExtension(outputDependencyFile, ".d");

                            DependencyCreatorTask.Mapper.Add(Path.GetFileName(includeFile), outputDependencyFile);
                        }
                    }
                }
               


                success = true;
            }
            catch (Exception e)
            {
                Log.LogErrorFromException(e);
                success = false;
            }
            return success;

        }


    }
}
