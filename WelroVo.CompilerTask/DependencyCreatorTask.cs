/*
 * Writes small timestamp files that record which include headers each script depends on, so later
 * build steps can tell when a source must be recompiled. In header mode, each file gets a .d file
 * in OutputPath listing the mapped .d paths of the headers named on its leading USING lines. In
 * source mode, each source gets a .sd file whose write time moves forward only when the source, or
 * a .d file reachable from it through those lists, is newer than the existing .sd. Header names
 * are resolved through the static Mapper, which IncludeMapperTask must fill earlier in the same
 * process; while it is null the lookup throws and Execute fails.
 */
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace WelroVo.CompilerTask
{
    public class DependencyCreatorTask : Task
    {
        private string[] _sourceFiles;
        private string _outputPath;
        private string _includeDirectories;
        private string _projectPath;
        /// <summary>
        /// Process-wide map from a header file name, such as defs.sch, to the .d file holding that
        /// header's dependency list; IncludeMapperTask replaces it and this class only reads it.
        /// </summary>
        private static Dictionary<string, string> _mapper;
        internal static Stopwatch sw;

        private bool _sourceDependencies;


        public DependencyCreatorTask()
        {

        }
        public string[] SourceFiles
        {
            get { return _sourceFiles; }
            set { _sourceFiles = value; }
        }

        /// <summary>
        /// When true, Execute works on the ';'-separated SelectedFiles instead of SourceFiles, in
        /// both modes.
        /// </summary>
        public bool UsingSelected
        { get; set; }

        public string SelectedFiles
        {
            get; set;
        }
        public string OutputPath
        {
            get
            {
                return _outputPath;
            }
            set
            {
                _outputPath = value;
            }
        }

        public string IncludeDirectories
        {
            get
            {
                return _includeDirectories;
            }
            set
            {
                _includeDirectories = value;
            }
        }

        public string ProjectPath
        {
            get
            {
                return _projectPath;
            }
            set
            {
                _projectPath = value;
            }

        }

        internal static Dictionary<string, string> Mapper
        {
            get
            {
                return _mapper;
            }
            set
            {
                _mapper = value;
            }
        }

        /// <summary>
        /// Chooses the mode: true writes .sd files for sources, false writes .d files for headers.
        /// </summary>
        public bool SourceDependencies
        {
            get
            {
                return _sourceDependencies;
            }
            set
            {
                _sourceDependencies = value;
            }
        }

        public override bool Execute()
        {
            Stopwatch sw;
            bool success;
            try
            {
                sw = Stopwatch.StartNew();

                if (this.SourceDependencies)
                {
                    if (UsingSelected)
                    {
                        // SelectedFiles is split on ';'. A null value throws, and any exception
                        // is logged and makes the task return false.
                        foreach (var selectedFile in SelectedFiles.Split(';'))
                        {
                            ExecuteForSource(selectedFile);
                        }
                    }
                    else
                    {
                        // Without a selection, source mode handles only the first entry of
                        // SourceFiles; an empty array throws, which is logged as an error.
                        this.ExecuteForSource(this.SourceFiles[0]);
                    }
                }
                else
                {
                    if (UsingSelected)
                    {
                        foreach (var selectedFile in SelectedFiles.Split(';'))
                        {
                            ExecuteForHeader(selectedFile);
                        }
                    }
                    else
                    {
                        foreach (var file in this.SourceFiles )
                        {
                            ExecuteForHeader(file);
                        }
                    }
                }


                sw.Stop();
                success = true;
            }
            catch (Exception e)
            {
                // A failure is logged as a build error and gives false.
                Log.LogErrorFromException(e);
                success = false;
            }
            return success;

        }

        /// <summary>
        /// Rewrites the .d file on every call, one line per mapped .d path from this file's own
        /// USING lines, not recursively, so deeper headers are reached later by following .d files
        /// in turn. A file that does not exist returns false and nothing is written. Example:
        /// OutputPath out and header inc\a.sch give out\a.d.
        /// </summary>
        private bool ExecuteForHeader(string filename)
        {
            var fi = new FileInfo(filename);
            if (!fi.Exists)
            {
                return false;
            }

            string ofn = Path.Combine(this.OutputPath, Path.GetFileName(filename));
            // ChangeExtension adds the dot, so "d" yields .d, the same name form IncludeMapperTask
            // stores in Mapper.
            ofn = Path.ChangeExtension(ofn, "d");
            using (StreamWriter sw = new StreamWriter(ofn))
            {
                foreach (var l in GetRefreshedDependencies(filename, false))
                {
                    sw.WriteLine(l);
                }
            }
            return true;
        }

        /// <summary>
        /// Refreshes the .sd file only when needed, so its write time marks the last change to the
        /// source or its header chain; DetermineBuildFilesTask compares that time with the .sco
        /// file. Its content is just the source path. A missing source returns false with nothing
        /// written.
        /// </summary>
        private bool ExecuteForSource(string filename)
        {
            var fi = new FileInfo(filename);
            if (!fi.Exists)
            {
                return false;
            }

            string ofn = Path.Combine(this.OutputPath, Path.GetFileName(filename));
            ofn = Path.ChangeExtension(ofn, "sd");

            FileInfo sdfile = new FileInfo(ofn);

            bool forceOutput = false;
            // If sd file doesn't exist we need to force an output
            if (!sdfile.Exists || (sdfile.LastWriteTime < fi.LastWriteTime))
            {
                // Example: a source saved at 10:05 against a .sd written at 10:00 forces a rewrite
                // without reading any dependencies.
                forceOutput = true;
            }

            if (!forceOutput)
            {
                // If any of the dependencies have changed since last the 
                // sd file was updated, then force the new output.
                var dependencies = GetDependencies(filename);
                foreach (var d in dependencies)
                {
                    FileInfo dinfo = new FileInfo(d);
                    // The first dependency newer than the .sd file is enough; the rest are not
                    // checked.
                    if (dinfo.Exists && dinfo.LastWriteTime > sdfile.LastWriteTime)
                    {
                        forceOutput = true;
                        break;
                    }
                }
            }

            if (forceOutput)
            {
                // StreamWriter overwrites the file, and that rewrite is what moves its write time
                // forward.
                using (StreamWriter sw = new StreamWriter(ofn))
                {
                    sw.WriteLine(filename);
                    
                }
            }

            return true;
        }

        public List<string> GetRefreshedDependencies(string filename, bool recursive)
        {
            List<string> dependencies = new List<string>();
            using (var sr = new StreamReader(filename))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    line = line.Trim();

                    if (!String.IsNullOrWhiteSpace(line))
                    {
                        // The match is case-sensitive on the trimmed line and needs a space after
                        // USING.
                        if (line.StartsWith("USING "))
                        {
                            int leftIndexOf = line.IndexOf('"');
                            if (leftIndexOf != -1)
                            {
                                var rightIndexOf = line.IndexOf('"', leftIndexOf + 1);
                                if (rightIndexOf != -1)
                                {
                                    var n = rightIndexOf - leftIndexOf;
                                    // Example: USING "a.sch" has quotes at 6 and 12, so n is 6 and
                                    // the 5 characters a.sch are taken.
                                    var inc = line.Substring(leftIndexOf + 1, n - 1);
                                    string od;
                                    if (Mapper.TryGetValue(inc, out od))
                                    {
                                        dependencies.Add(od);
                                        if (recursive)
                                            dependencies.AddRange(GetRefreshedDependencies(od, true));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Comment lines and #IF lines inside the USING block do not end it.
                            if (dependencies.Count > 0 && !line.StartsWith("#IF") && !line.StartsWith("//")
                                && !line.StartsWith("/*"))
                            {
                                break;
                            }
                        }
                    }

                }
            }
            return dependencies;
        }

        /// <summary>
        /// Returns the direct .d paths of a file, each followed by everything reachable from it
        /// through the .d files on disk, with duplicates removed. Each direct entry gets a fresh
        /// visited list, so a file shared by two entries is read twice but listed once.
        /// </summary>
        public List<string> GetDependencies(string filename)
        {
            List<string> dependencies = new List<string>();
            foreach (var d in GetRefreshedDependencies(filename, false))
            {
                dependencies.Add(d);
                var readfiles = new List<string>();
                var deps= new List<string>();
                GetDependenciesFromCache(d, true, deps,readfiles);
                foreach (var d2 in deps)
                {
                    if (!dependencies.Contains(d2))
                        dependencies.Add(d2);
                }
            }
            return dependencies;

        }
        /// <summary>
        /// Appends every line of the given .d file not already in dependencies, then, when
        /// recursive, descends into each line not yet in readFiles. readFiles records each file as
        /// it is opened, so a.d listing b.d and b.d listing a.d stops after both are read once. A
        /// missing file makes StreamReader throw.
        /// </summary>
        public void GetDependenciesFromCache(string filename, bool recursive, List<string> dependencies, List<string> readFiles)
        {
            readFiles.Add(filename);
            List<string> deps = new List<string>();
            using (var sr = new StreamReader(filename))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    deps.Add(line);
                }
            }

            foreach (var d in deps)
            {
                
                if (!dependencies.Contains(d))
                {
                    dependencies.Add(d);
                }

            }

            if (recursive)
            {
                foreach (var d in deps)
                {

                    if (!readFiles.Contains(d))
                    {
                        GetDependenciesFromCache(d, true, dependencies, readFiles);
                    }
                }
            }

            
        }

    }
}
