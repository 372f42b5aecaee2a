using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

namespace WelroVo.CompilerTask
{
    /// <summary>
    /// Compiles only the first entry of BuildFiles per run, writing
    /// ProjectPath\OutputPath\&lt;name&gt;.sco.
    /// </summary>
    public class CompilerTask : Task
    {
        private string _compilerExecutable;
        private string[] _buildFiles;
        private string _outputPath;
        private string _projectPath;
        private string _includeFile;
        private string _includeDirectories;
        private bool _debugParser;
        private bool _dumpThreadState;
        private bool _displayDisassembly;
        private bool _enableHsm;
        private bool _treatWarningsAsErrors;

        private string _customArguments;

        private bool _createDependencyFile;
        private bool _createNativeFile;

        /// <summary>
        /// Initializes a new instance of the CompilerTask class.
        /// </summary>
        public CompilerTask()
        {

        }

        public string[] BuildFiles
        {
            get
            {
                return this._buildFiles;
            }
            set
            {
                this._buildFiles = value;
            }

        }

        public string OutputPath
        {
            get
            {
                return this._outputPath;
            }
            set
            {
                this._outputPath = value;
            }
        }
        
        /// <summary>
        /// The path to the WelroVo Compiler.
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

        /// <summary>
        /// Filename to include for symbols (scdef).
        /// </summary>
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

        /// <summary>
        /// Turns logging of parser output on and off. Passes "-debugparser " to compiler.
        /// </summary>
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

        /// <summary>
        /// Causes execution stats to be displayed. Passes "-dump" to compiler.
        /// </summary>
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

        /// <summary>
        /// Causes opcodes output of compiled script. Passes "-dis" to compiler.
        /// </summary>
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

        /// <summary>
        /// Indicates if hierarchical state machine support is enabled. Passes "-hsm" to compiler.
        /// </summary>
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

        /// <summary>
        /// Indicates that warnings are to be treated as errors. Passes "-werror" to compiler.
        /// </summary>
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

        /// <summary>
        /// Executes the compiler.
        /// </summary>
        public override bool Execute()
        {
            bool success;
            try
            {
                success = true;
                // BuildFiles must hold at least one entry. Null or empty throws, which is logged
                // and returns false.
                var buildFile = this.BuildFiles[0];
                // Example: ProjectPath C:\p, OutputPath bin, build file src\a.sc gives
                // C:\p\bin\a.sco. If OutputPath is rooted, Path.Combine drops ProjectPath.
                string outputScoFile = Path.Combine(this.ProjectPath, this.OutputPath, Path.GetFileName(buildFile));
                outputScoFile = Path.ChangeExtension(outputScoFile, ".sco");

                
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = this.CompilerExecutable;
                psi.UseShellExecute = false;
                psi.CreateNoWindow = true;
                // Only standard output is redirected; standard error is not captured.
                psi.RedirectStandardOutput = true;

                Log.LogMessage(MessageImportance.High, outputScoFile);

                psi.Arguments = GenerateCommandLineArguments();

                using (Process proc = Process.Start(psi))
                {
                    using (StreamReader reader = proc.StandardOutput)
                    {
                        // All output is read before WaitForExit. Waiting first could block the
                        // compiler on a full pipe and hang both processes.
                        var line = reader.ReadToEnd();
                        if (!String.IsNullOrWhiteSpace(line))
                        {
                            // Blank lines are dropped, and each remaining line is logged as a
                            // message, never as an error.
                            var lines = line.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (var l in lines)
                            {
                                Log.LogMessage(MessageImportance.High, l);
                            }
                        }
                    }
                    proc.WaitForExit();
                    // The exit code is the only failure signal taken from the compiler.
                    if (proc.ExitCode != 0)
                    {
                        // From the compiler
                        success = false;
                    }
                }
            }
            catch (Exception exc)
            {
                Log.LogErrorFromException(exc);
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Properly quotes the build file argument of the command line, which may or may
        /// not be quoted by the IDE as part of the source file item.
        /// Gets command line arguments to pass to the compiler.  Mainly this is the
        /// "output" argument and the filename of the source file to be compiled.  Optionally
        /// the "debugparser" and "dump" arguments are added.
        /// </summary>
        /// <returns>List of command line arguments to pass to the compiler for the current source
        /// file.</returns>
        protected string GenerateCommandLineArguments()
        {
            // This must derive the same .sco path as Execute, or the logged path and the real
            // output differ.
            var buildFile = this._buildFiles[0];
            string outputScoFile = Path.Combine(this.ProjectPath, this.OutputPath, Path.GetFileName(buildFile));
            outputScoFile = Path.ChangeExtension(outputScoFile, ".sco");
            
            // Example result: "src\a.sc" -include "defs.sch" -output "C:\p\bin\a.sco". Every
            // path is quoted, so the include values may contain spaces.
            string result = string.Format("\"{0}\"{1} -output \"{2}\"", buildFile, GenerateCommandLine(), outputScoFile);

            return result;
        }

        /// <summary>
        /// Each fragment starts with a space so it joins directly after the quoted build file.
        /// Custom arguments always come first.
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
                sb.AppendFormat(" -ipath \"{0}\"", this.IncludeDirectories);
            }
            return sb.ToString();
        }
    }
}
