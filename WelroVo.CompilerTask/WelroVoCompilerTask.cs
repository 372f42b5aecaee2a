/*
 * Compiles out-of-date script sources by running the external compiler once per file and turning
 * its output into MSBuild messages and errors. Execute first checks that CompilerExecutable names
 * an existing file, then picks files with the same timestamp rules as DetermineBuildFilesTask. It
 * compiles one at a time when there is a single file or ForPreview is set, and otherwise in
 * parallel through BuildTask. Both paths share one option string from GenerateCommandLine, and
 * Cancel raises a flag they check before starting each file. Execute does not call the ToolTask
 * base Execute; it starts the processes itself.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Text;



namespace WelroVo.CompilerTask
{
    public class WelroVoCompilerTask : ToolTask
    {
        private string _compilerExecutable;
        private string[] _sourceFiles;
        private bool _forPreview;
        private string _outputPath;
        private string _previewFolderPath;
        private string _projectPath;
        private string _includeFile;
        private string _includeDirectories;
        private bool _debugParser;
        private bool _dumpThreadState;
        private bool _displayDisassembly;
        private bool _enableHsm;
        private bool _treatWarningsAsErrors;
        private bool _compileToConfigurationFolder;
        private string _msBuildProjectFilePath;

        private string _customArguments;

        private bool _createDependencyFile;
        private bool _createNativeFile;

        private bool _buildingSelection;

        /// <summary>
        /// Option string built once per compile run and reused for every file, including by the
        /// parallel workers.
        /// </summary>
        private string _commandLine;
        /// <summary>
        /// Set by Cancel; the compile loops read it only before starting a file.
        /// </summary>
        private bool _cancelled;

        public WelroVoCompilerTask()
        {

        }

        public string CustomArguments
        {
            get
            {
                return _customArguments;
            }
            set
            {
                _customArguments = value;
            }
        }

        public bool CreateDependencyFile
        {
            get
            {
                return _createDependencyFile;
            }
            set
            {
                _createDependencyFile = value;
            }
        }

        public bool CreateNativeFile
        {
            get
            {
                return _createNativeFile;
            }
            set
            {
                _createNativeFile = value;
            }
        }

        public string[] SourceFiles
        {
            get
            {
                return _sourceFiles;
            }
            set
            {
                _sourceFiles = value;
            }
        }

        /// <summary>
        /// Forces sequential compiling and copies each successfully compiled .sco into
        /// PreviewFolderPath.
        /// </summary>
        public bool ForPreview
        {
            get
            {
                return _forPreview;
            }
            set
            {
                _forPreview = value;
            }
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

        public string PreviewFolderPath
        {
            get
            {
                return _previewFolderPath;
            }
            set
            {
                _previewFolderPath = value;
            }
        }

        /// <summary>
        /// Must name an existing file or Execute fails before selecting anything; also returned as
        /// the tool path to the ToolTask base.
        /// </summary>
        public string CompilerExecutable

        {
            get
            {
                return _compilerExecutable;
            }
            set
            {
                _compilerExecutable = value;
            }
        }

        public string IncludeFile
        {
            get
            {
                return _includeFile;
            }
            set
            {
                _includeFile = value;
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

        public bool DebugParser
        {
            get
            {
                return _debugParser;
            }
            set
            {
                _debugParser = value;
            }
        }

        public bool DumpThreadState
        {
            get
            {
                return _dumpThreadState;
            }
            set
            {
                _dumpThreadState = value;
            }
        }

        public bool DisplayDisassembly
        {
            get
            {
                return _displayDisassembly;
            }
            set
            {
                _displayDisassembly = value;
            }
        }

        public bool EnableHsm
        {
            get
            {
                return _enableHsm;
            }
            set
            {
                _enableHsm = value;
            }
        }

        public bool TreatWarningsAsErrors
        {
            get
            {
                return _treatWarningsAsErrors;
            }
            set
            {
                _treatWarningsAsErrors = value;
            }
        }

        public bool CompileToConfigurationFolder
        {
            get
            {
                return _compileToConfigurationFolder;
            }
            set
            {
                _compileToConfigurationFolder = value;
            }
        }

        public string MsBuildProjectFilePath
        {
            get
            {
                return _msBuildProjectFilePath;

            }
            set
            {
                _msBuildProjectFilePath = value;
            }
        }

        /// <summary>
        /// When true, every entry of SourceFiles is compiled regardless of timestamps.
        /// </summary>
        public bool BuildingSelection
        {
            get
            {
                return _buildingSelection;
            }
            set
            {
                _buildingSelection = value;
            }
        }
        /// <summary>
        /// Folder searched for each source's .sd file during selection.
        /// </summary>
        public string DependencyPath
        {
            get; set;
        }

        protected override string ToolName
        {
            get { return String.Empty; }
        }

        protected override string GenerateFullPathToTool()
        {
            return this.CompilerExecutable;
        }

        public override bool Execute()
        {
            try
            {
                // Both checks log an error pointing at the project setting and return false
                // without compiling.
                if (String.IsNullOrEmpty(this.CompilerExecutable))
                {
                    Log.LogError("Compiler Executable path not set (Project Properties -> Configuration Properties -> Build -> Compiler Executable).");
                    return false;
                }
                if (!File.Exists(this.CompilerExecutable))
                {
                    Log.LogError("Compiler Executable not found at {0}. (Project Properties -> Configuration Properties -> Build -> Compiler Executable).", this.CompilerExecutable);
                    return false;
                }

                FileInfo projectInfo = new FileInfo(this.MsBuildProjectFilePath);
                // Stays DateTime.MinValue if the project file is missing, which disables the
                // project-newer-than-output rule.
                DateTime projectUpdated = new DateTime();
                if (projectInfo.Exists)
                    projectUpdated = projectInfo.LastWriteTime;
                List<string> buildList = new List<string>();

                foreach (var f in this.SourceFiles)
                {
                    // The .sco path keeps only the source's file name, so same-named sources in
                    // different folders share one output.
                    string scofile = Path.Combine(this.ProjectPath, this.OutputPath, Path.GetFileName(f));
                    scofile = Path.ChangeExtension(scofile, ".sco");
                    var sourceInfo = new FileInfo(f);

                    // do not build file unless a member of build set
                    bool addToBuildSet = false;
                    if(BuildingSelection)
                    {
                        addToBuildSet = true;
                    }
                    else
                    {
                        var scoInfo = new FileInfo(scofile);

                        // build file if project is newer than output
                        if (!addToBuildSet && sourceInfo.Exists && scoInfo.LastWriteTime < projectUpdated)
                        {
                            addToBuildSet = true;
                        }
                        // build file if output does not exist
                        if (!addToBuildSet)
                        {
                            if (scoInfo.Exists)
                            {
                                // build file if output is older than source
                                if (scoInfo.LastWriteTime < sourceInfo.LastWriteTime)
                                    addToBuildSet = true;
                            }
                            else
                                addToBuildSet = true;
                        }
                        // build file if any of its dependencies require
                        if (!addToBuildSet)
                        {
                            // A .sd file newer than the .sco, or no .sd at all, selects the file;
                            // DependencyCreatorTask moves the .sd write time forward when the
                            // source's headers change.
                            string dependencyFile = Path.Combine(this.DependencyPath, Path.GetFileName(f));
                            dependencyFile = Path.ChangeExtension(dependencyFile, ".sd");
                            FileInfo dependencyInfo = new FileInfo(dependencyFile);
                            if (dependencyInfo.Exists)
                            {
                                if (dependencyInfo.LastWriteTime > scoInfo.LastWriteTime)
                                {
                                    addToBuildSet = true;
                                }
                            }
                            else
                                addToBuildSet = true;
                        }
                    }
                    if (addToBuildSet)
                    {
                        buildList.Add(f);
                    }
                }

                bool successful=true;
                // With nothing selected no compiler starts, yet the summary below is still logged
                // and the task succeeds.
                if (buildList.Count > 0)
                {
                    // Preview copying exists only in Compile, so preview builds never take the
                    // parallel path.
                    if (buildList.Count < 2 || this.ForPreview)
                    {
                        successful = Compile(buildList);
                    }
                    else
                    {
                        successful = CompileParallel(buildList);
                    }
                }
                System.Threading.Thread.Sleep(100);
                // Example: 10 sources with none selected logs "Compiled 0 files, 10 files
                // up-to-date...".
                var logMsg = String.Format("Compiled {0} files, {1} files up-to-date...", buildList.Count, SourceFiles.Length - buildList.Count);
                Log.LogMessage(MessageImportance.High, logMsg);

                System.Threading.Thread.Sleep(100);
                
                return successful;
            }
            catch(Exception exc)
            {
                // Exceptions from selection or compiling, such as a null SourceFiles or a failed
                // Process.Start, are logged as errors and fail the task.
                Log.LogErrorFromException(exc);
                return false;
            }
        }

        /// <summary>
        /// Calls the ToolTask cancel, then raises the flag that stops Compile and CompileParallel
        /// from starting more files.
        /// </summary>
        public override void Cancel()
        {
            base.Cancel();
            _cancelled = true;
        }

        /// <summary>
        /// Runs the compiler on each file in order, waiting for each to exit before starting the
        /// next. Output is read line by line; lines for which TryParseError returns an object
        /// become MSBuild errors with the reported file and line, and every line is also logged as
        /// a high-importance message. A nonzero exit code fails the overall result, but the loop
        /// goes on to the next file.
        /// </summary>
        private bool Compile(List<string> filenames)
        {
            bool successful = true;

            _commandLine = GenerateCommandLine();
            LoggingUtility loggingUtility = new LoggingUtility();

            Stopwatch sw = new Stopwatch();
            sw.Start();
            foreach (var fileName in filenames)
            {
                // A cancel stops before the next file; the result reflects only files already
                // compiled, so it can still be true.
                if (_cancelled)
                    break;

                string scofile = Path.Combine(this.ProjectPath, this.OutputPath, Path.GetFileName(fileName));
                scofile = Path.ChangeExtension(scofile, ".sco");

                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = this.CompilerExecutable;
                psi.UseShellExecute = false;
                psi.CreateNoWindow = true;
                psi.RedirectStandardOutput = true;

                Log.LogMessage(MessageImportance.High, scofile);


                // Example: a.sc with options " -hsm" and output C:\p\bin\a.sco gives "a.sc" -hsm
                // -output "C:\p\bin\a.sco".
                psi.Arguments = String.Format("\"{0}\"{1} -output \"{2}\"", fileName, _commandLine, scofile);
                var compileSuccessful = true;

                using (Process proc = Process.Start(psi))
                {
                    // Reading to the end of the stream before WaitForExit keeps the redirected
                    // pipe drained, so the compiler cannot block on a full output buffer.
                    while (!proc.StandardOutput.EndOfStream)
                    {
                        var line = proc.StandardOutput.ReadLine();
                        var error = loggingUtility.TryParseError(line);
                        var logLine = line;

                        if (error != null)
                        {
                            var subcategory = "subcategory";
                            var errorCode = "errorCode";
                            var helpKeyword = "helpKeyword";
                            // The error uses the reported line as both start and end line, with
                            // columns 0.
                            Log.LogError(subcategory, errorCode, helpKeyword, error.FilePath, error.LineNumber, 0, error.LineNumber, 0, error.Message);
                            logLine = $"{error.FilePath}({error.LineNumber}) : Error: {error.Message}";
                        }

                        Log.LogMessage(MessageImportance.High, logLine);
                    }
                    proc.WaitForExit();
                    if (proc.ExitCode != 0)
                    {
                        // From the compiler
                        successful = false;
                        compileSuccessful = false;
                    }
                }

                // Only files that compiled cleanly are copied, overwriting an earlier copy; a copy
                // failure or an empty PreviewFolderPath is logged as a message and does not fail
                // the build.
                if (compileSuccessful && this.ForPreview)
                {
                    if (!String.IsNullOrEmpty(this.PreviewFolderPath))
                    {
                        try
                        {
                            Directory.CreateDirectory(this.PreviewFolderPath);

                            var justFile = Path.GetFileName(scofile);
                            var path = Path.Combine(this.PreviewFolderPath, justFile);
                            File.Copy(scofile, path, true);

                            Log.LogMessage(MessageImportance.High, $"Preview copied to {path}");
                        }
                        catch (Exception exc)
                        {
                            Log.LogMessage(MessageImportance.High, $"Copy to preview folder failed with exception {exc.Message}");
                        }
                    }
                    else
                    {
                        Log.LogMessage(MessageImportance.High, "PreviewFolderPath not set in the project properties. \r\n                                        Can not copy files to preview folder");
                    }
                }
            }
            sw.Stop();
            Log.LogMessage(MessageImportance.High, $"Build completed in {sw.ElapsedMilliseconds}ms");

            return successful;
        }

        /// <summary>
        /// Compiles files concurrently, handing each to a BuildTask with the shared option string,
        /// its .sco path, the compiler path and this task's logger. A worker reporting failure
        /// clears the shared result; workers only ever write false, so the order of their writes
        /// does not change the outcome.
        /// </summary>
        private bool CompileParallel(List<string> filenames)
        {
            LoggingUtility loggingUtility = new LoggingUtility();

            bool successful = true;

            _commandLine = GenerateCommandLine();

            Stopwatch sw = new Stopwatch();
            sw.Start();

            // Leaves two processors free but never goes below one: 8 processors give 6 workers,
            // and 2 or fewer give 1.
            var numberOfCpus = Math.Max(1, Environment.ProcessorCount - 2);

            Parallel.ForEach(filenames, new ParallelOptions() { MaxDegreeOfParallelism = numberOfCpus }, (fileName, loopState) =>
                {
                    if (_cancelled)
                    {
                        // Break keeps iterations after this one in the list from starting; earlier
                        // ones may still run, and each checks the flag itself.
                        loopState.Break();
                        return;
                    }

                    string scofile = Path.Combine(this.ProjectPath, this.OutputPath, Path.GetFileName(fileName));
                    scofile = Path.ChangeExtension(scofile, ".sco");

                    var task = new BuildTask(fileName, _commandLine, scofile, _compilerExecutable, Log);
                    task.DoWork();

                    if (!task.Successful)
                        successful = false;
                    return;
                });
            sw.Stop();
            Log.LogMessage(MessageImportance.High, $"Build completed in {sw.ElapsedMilliseconds}ms");

            return successful;
        }

        /// <summary>
        /// Builds the options shared by every file, each with a leading space so the string can
        /// follow the quoted source path directly. The order is fixed: custom arguments, -include,
        /// the flag switches, then -ipath. Example: CustomArguments " -x ", IncludeFile defs.sch
        /// and EnableHsm give -x -include "defs.sch" -hsm, preceded by a space.
        /// </summary>
        private string GenerateCommandLine()
        {
            StringBuilder sb = new StringBuilder();
            if (this.CustomArguments != null)
            {
                // Allows arbitrary arguments to be passed in by the caller.
                sb.AppendFormat(" {0}", this.CustomArguments.Trim());
            }
            if (this.IncludeFile != null)
            {
                sb.AppendFormat(" -include \"{0}\"", this.IncludeFile);
            }
            if (this.DebugParser)
            {
                sb.Append(" -debugparser");
            }
            if (this.DumpThreadState)
            {
                sb.Append(" -dump");
            }
            if (this.DisplayDisassembly)
            {
                sb.Append(" -dis");
            }
            if (this.EnableHsm)
            {
                sb.Append(" -hsm");
            }
            if (this.TreatWarningsAsErrors)
            {
                sb.Append(" -werror");
            }
            if (this.IncludeDirectories != null)
            {
                // IncludeDirectories is passed as one quoted value, so a ';'-separated list
                // reaches the compiler unsplit.
                sb.AppendFormat(" -ipath \"{0}\"", this.IncludeDirectories);
            }
            return sb.ToString();
        }
    }
}
