/*
 * Writes dependency lists into OutputPath: a .sd file per source lists the .d files of the headers
 * it uses, then the source path; a .d file per header lists the .d files of that header's own
 * USING targets. Execute first maps each *.sch found in the include and source directories to its
 * .d path. Then, per source, DetermineIfSourceNeedsUpdating creates or refreshes the .sd and walks
 * the header .d files through GetDependenciesFromCache, rewriting stale ones. GetDependencies
 * supplies the parsed USING entries for both. All maps are rebuilt at each Execute and shared by
 * these methods during it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

namespace WelroVo.CompilerTask
{
    public class SourceDependencyTracerTask : Task
    {
        private string _includeDirectories;
        private string _outputPath;
        private string[] _sourceFiles;
        private Dictionary<string, string> _mapper;
        /// <summary>
        /// Lowercase header file name to the lowercase full path of the header, used to compare
        /// header and .d write times.
        /// </summary>
        private Dictionary<string, string> _headerMapper;
        /// <summary>
        /// .d files rewritten during this Execute; a later visit to one counts as a change without
        /// another rewrite.
        /// </summary>
        private HashSet<string> _created;
        /// <summary>
        /// File name of a .sd or .d list to whether anything beneath it changed, memoising the walk
        /// across all source files of one Execute.
        /// </summary>
        private Dictionary<string, bool> _updateCache;

        /// <summary>
        /// Determines if the source files need to be recompiled, and if they do writes a dependency file.
        /// A dependency file is a list of the source files a source file needs to recompile if it's modified.
        /// </summary>
        public SourceDependencyTracerTask()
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

        public string OutputPath
        {
            get { return _outputPath; }
            set { _outputPath = value; }
        }

        public override bool Execute()
        {
            try
            {
                var sw = Stopwatch.StartNew();

                // Step 1. Get all header names and the paths they live in.
                var allDirectories = new HashSet<string>();
                if (IncludeDirectories != null)
                {
                    // Entries are lowercased but not trimmed here, so "a" and " a" stay distinct;
                    // a trailing ';' yields an empty entry that fails the existence check below
                    // and is warned about.
                    foreach (var include in IncludeDirectories.Split(';'))
                    {
                        allDirectories.Add(include.ToLower());
                    }
                }
                // A null SourceFiles throws here and is reported by the catch below, making the
                // task fail.
                foreach (var sourceFile in SourceFiles)
                {
                    allDirectories.Add(Path.GetDirectoryName(sourceFile).ToLower());
                }

                _mapper = new Dictionary<string, string>();
                _headerMapper = new Dictionary<string, string>();
                string[] allHeaders = null;
                foreach (var include in allDirectories)
                {
                    if (!Directory.Exists(include.Trim()))
                    {
                        Log.LogWarning("Unable to find the included directory '{0}' specified in the include paths.", include.Trim());
                        continue;
                    }

                    allHeaders = Directory.GetFiles(include.Trim(), "*.sch");
                    foreach (var header in allHeaders)
                    {
                        string headerName = Path.GetFileName(header).ToLower();
                        // When one header name appears in several directories, the first directory
                        // visited wins in both maps and later copies are ignored.
                        if (!_mapper.ContainsKey(headerName))
                        {
                            string newPath = Path.Combine(OutputPath, headerName);
                            newPath = Path.ChangeExtension(newPath, ".d");
                            _mapper.Add(headerName, newPath.ToLower());
                        }

                        if (!_headerMapper.ContainsKey(headerName))
                        {
                            _headerMapper.Add(headerName, header.ToLower());
                        }
                    }
                }

                // Step 2. Depth first traversal all "USING" statements in the header files to find the flat list
                _created = new HashSet<string>();
                _updateCache = new Dictionary<string, bool>();
                _dependencies = new Dictionary<string, HashSet<string>>();

                // For each source file.
                foreach (var sourceFile in SourceFiles)
                {
                    // True only when the .sd already existed and was current but a header list
                    // beneath it changed, so only then is it rewritten here; a new or stale .sd
                    // was already written inside the check.
                    bool needsUpdate = DetermineIfSourceNeedsUpdating(sourceFile);
                    if (needsUpdate)
                    {
                        string path = Path.Combine(OutputPath, Path.GetFileName(sourceFile));
                        path = Path.ChangeExtension(path, ".sd");

                        using (StreamWriter writer = new StreamWriter(path))
                        {
                            foreach (var dependency in GetDependencies(sourceFile))
                            {
                                writer.WriteLine(dependency);
                            }
                            writer.WriteLine(sourceFile);
                        }
                    }
                }

                sw.Stop();
                return true;
            }
            catch (Exception e)
            {
                Log.LogErrorFromException(e);
                return false;
            }
        }

        /// <summary>
        /// Goes through all relevant data to determine if this source file has been modified, and if it's dependencies need to be updated
        /// from having been modified.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private bool DetermineIfSourceNeedsUpdating(string filename)
        {
            bool dependencyNeedsRecalculation = false;
            bool sourceNeedsRecompilation = false;

            // Check to see if the source needs recompiling.
            FileInfo info = new FileInfo(filename);
            if (!info.Exists)
            {
                // A missing source file is skipped silently and no .sd is written for it.
                return false;
            }

            // Check for if the dependency file doesn't exist
            string dependencyFilePath = Path.Combine(OutputPath, Path.GetFileName(filename));
            dependencyFilePath = Path.ChangeExtension(dependencyFilePath, ".sd");
            // Lowercased so its file name matches the _dependencies key stored below and the
            // _updateCache keys.
            dependencyFilePath = dependencyFilePath.ToLower();
            FileInfo dependencyFile = new FileInfo(dependencyFilePath);
            if (!dependencyFile.Exists)
            {
                dependencyNeedsRecalculation = true;
                sourceNeedsRecompilation = true;

                // This is the first time this main script is being built.
                string path = Path.Combine(OutputPath, Path.GetFileName(filename));
                path = Path.ChangeExtension(path, ".sd");

                HashSet<string> dependencies = GetDependencies(filename);
                _dependencies[Path.GetFileName(path).ToLower()] = dependencies;

                using (StreamWriter writer = new StreamWriter(path))
                {
                    foreach (var dependency in dependencies)
                    {
                        writer.WriteLine(dependency);
                    }
                    writer.WriteLine(filename);
                }
            }
            else if (info.LastWriteTime > dependencyFile.LastWriteTime)
            {
                // A source written after its .sd may have a changed USING list, so the .sd is
                // regenerated exactly as on a first build.
                dependencyNeedsRecalculation = true;
                sourceNeedsRecompilation = true;

                // If we have been modified, we need to recompile.
                // No matter what, we need to recalculate our dependency list.
                string path = Path.Combine(OutputPath, Path.GetFileName(filename));
                path = Path.ChangeExtension(path, ".sd");
                HashSet<string> dependencies = GetDependencies(filename);
                _dependencies[Path.GetFileName(path).ToLower()] = dependencies;

                using (StreamWriter writer = new StreamWriter(path))
                {
                    foreach (var dependency in dependencies)
                    {
                        writer.WriteLine(dependency);
                    }
                    writer.WriteLine(filename);
                }
            }

            // Iterate through our list to discover our dependencies and see if they need to be rewritten.
            HashSet<string> readFiles = new HashSet<string>();
            // Runs even when the .sd was just rewritten, so stale header .d files beneath it are
            // still refreshed and cached for later source files.
            bool dependenciesModified = GetDependenciesFromCache(dependencyFilePath, readFiles);
            // Worked cases: a new or stale .sd gives (true || x) && !true = false; a current .sd
            // gives (false || modified) && !false = modified.
            return (dependencyNeedsRecalculation || dependenciesModified) && !sourceNeedsRecompilation;
        }

        /// <summary>
        /// Gets a file's dependencies, wtihout checking if anything has been modified or anything of the kind.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public HashSet<string> GetDependencies(string filename)
        {
            HashSet<string> dependencies = new HashSet<string>();
            using (StreamReader reader = new StreamReader(filename))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (string.IsNullOrWhiteSpace(line))
                    {
                        continue;
                    }

                    // Only lines starting exactly with "USING " count. Before the first one any
                    // other line is skipped; after it the scan stops at the first line that is not
                    // #IF, #ENDIF or a comment start, so USING lines must form the file's leading
                    // block.
                    if (!line.StartsWith("USING "))
                    {
                        // Early out if we're done.
                        if (dependencies.Count > 0 && 
                            !line.StartsWith("#IF") && 
                            !line.StartsWith("#ENDIF") &&
                            !line.StartsWith("//") &&
                            !line.StartsWith("/*"))
                        {
                            break;
                        }

                        continue;
                    }

                    int indexOfFirstQuote = line.IndexOf('"');
                    if (indexOfFirstQuote == -1)
                    {
                        continue;
                    }

                    int indexOfEndQuote = line.IndexOf('"', indexOfFirstQuote + 1);
                    if (indexOfEndQuote == -1)
                    {
                        continue;
                    }

                    int lengthOfText = indexOfEndQuote - indexOfFirstQuote;
                    // Takes the text between the first two quotes: in USING "lib/Util.sch" they
                    // sit at 6 and 19, giving length 13 and Substring(7, 12), which is
                    // lib/Util.sch.
                    string usingStatement = line.Substring(indexOfFirstQuote + 1, lengthOfText - 1);

                    string pathString;
                    // Only the lowercased file name is looked up, so folders in the USING text are
                    // ignored; an unknown name is logged as an error and left out while the scan
                    // goes on.
                    if (!_mapper.TryGetValue(Path.GetFileName(usingStatement.ToLower()), out pathString))
                    {
                        Log.LogError("Unable to resolve using statement '{0}'.", usingStatement);
                        continue;
                    }

                    // The set holds .d list paths, not header paths, so repeated USING targets
                    // collapse to one entry.
                    dependencies.Add(pathString);
                }
            }

            return dependencies;
        }

        /// <summary>
        /// Returns true when any .d list reachable from filename was missing, older than its
        /// header, rewritten earlier in this Execute, or names a header that cannot be mapped.
        /// readFiles holds the paths entered on the current walk, so a cycle of USING statements is
        /// not followed again.
        /// </summary>
        public bool GetDependenciesFromCache(string filename, HashSet<string> readFiles)
        {
            // The memo is checked before readFiles is touched and is keyed by bare file name, so
            // equally named lists in different folders share one entry.
            bool result = false;
            // Early out if the header files have already been visited
            if (_updateCache.TryGetValue(Path.GetFileName(filename), out result))
            {
                return result;
            }

            result = false;
            readFiles.Add(filename);

            HashSet<string> dependencies = new HashSet<string>();
            string key = Path.GetFileName(filename);
            if (!_dependencies.TryGetValue(key, out dependencies))
            {
                // Dependencies haven't been fetched yet, so fetch the dependencies file.
                dependencies = new HashSet<string>();
                using (StreamReader reader = new StreamReader(filename))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Keeps the .d entries; the source path that closes a .sd file is dropped
                        // unless it too ends in "d".
                        if (line.EndsWith("d"))
                        {
                            dependencies.Add(line);
                        }
                    }
                }

                _dependencies[key] = dependencies;
            }

            foreach (var d in dependencies)
            {
                if (readFiles.Contains(d))
                {
                    continue;
                }

                String headerFilePath;
                String headerName = Path.GetFileNameWithoutExtension(d) + ".sch";
                if (!_headerMapper.TryGetValue(headerName, out headerFilePath))
                {
                    Log.LogError("The header file {0} hasn't been mapped. This probably means it doesn't exist inside any of the specified include directories", headerName);
                    // An unmapped header ends the walk at once with true, skipping the remaining
                    // entries, and nothing is cached for this file.
                    return true;
                }

                // First determine if the dependencies for the file need re-calculation.
                bool needsRecalculation = false;
                FileInfo original = new FileInfo(d);
                // Three cases: a missing .d is written; an existing one not yet touched in this
                // run is rewritten only if its header is newer; one already rewritten in this run
                // just reports a change.
                if (!original.Exists)
                {
                    needsRecalculation = true;
                    result = true;
                }
                else if (!_created.Contains(d))
                {
                    FileInfo sourceFileInfo = new FileInfo(headerFilePath);
                    if (sourceFileInfo.LastWriteTime > original.LastWriteTime)
                    {
                        result = true;
                        needsRecalculation = true;
                    }
                }
                else
                {
                    result = true;
                }

                if (needsRecalculation)
                {
                    _created.Add(d);
                    HashSet<string> fileDependencies = GetDependencies(headerFilePath);
                    // Stored under the header name, e.g. "util.sch", while the recursive call
                    // below looks up "util.d", so that call reads the file just written back from
                    // disk.
                    _dependencies[Path.GetFileName(headerFilePath)] = fileDependencies;
                    // A .d list holds only the header's dependency .d paths, not the header's own
                    // path.
                    using (StreamWriter writer = new StreamWriter(d))
                    {
                        foreach (var dependency in fileDependencies)
                        {
                            writer.WriteLine(dependency);
                        }
                    }
                }

                // Recursion runs for every unvisited entry, changed or not, so a change deep in
                // the graph sets true on every list above it.
                if (GetDependenciesFromCache(d, readFiles))
                {
                    result = true;
                }
            }

            // Cached only after all entries are checked; a cycle back to a list still being walked
            // is stopped by readFiles, not by this cache.
            _updateCache[Path.GetFileName(filename)] = result;
            return result;
        }

        /// <summary>
        /// Made anew by each Execute, so a build never reads the include lists of an earlier one.
        /// </summary>
        private Dictionary<string, HashSet<string>> _dependencies;
    }
}
