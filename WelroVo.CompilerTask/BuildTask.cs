/*
 * Runs an external compiler on one source file and forwards its standard output to an MSBuild
 * logger. DoWork starts the process, buffers every output line, then replays the lines under a
 * lock shared by all instances, passing each one to LoggingUtility.TryParseError to raise parsed
 * errors. Completed becomes true only when DoWork reaches its end, and Successful becomes false
 * only on a nonzero exit code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

namespace WelroVo.CompilerTask
{
    public class BuildTask
    {
        private string _fileName;
        private string _commandLine;
        private string _output;
        private string _exePath;

        public string FileName { get { return _fileName; } }
        public bool Successful { get { return _successful; } }
        public bool Completed { get { return _completed; } }

        private bool _successful;
        private bool _completed;

        public TaskLoggingHelper Log { get; private set; }

        public bool reported = false;

        public BuildTask(string fileName, string commandLine, string output, string exePath, TaskLoggingHelper log)
        {
            this._fileName = fileName;
            this._commandLine = commandLine;
            this._output = output;
            this._exePath = exePath;
            this._successful = true;
            this._completed = false;
            this.Log = log;
            this.LogUtility = new LoggingUtility();
        }

        public LoggingUtility LogUtility;
        /// <summary>
        /// Static, so all BuildTask instances share it and each task's output is logged as one
        /// uninterrupted block.
        /// </summary>
        private static Object lockObject = new Object();

        public void DoWork()
        {
            // commandLine follows the quoted file name with no separator, so it needs its own
            // leading space; e.g. file a.sc, " -x" and output out\a.o give "a.sc" -x -output
            // "out\a.o", then the output path again and its directory out.
            ProcessStartInfo psi = new ProcessStartInfo { 
                FileName = _exePath, 
                UseShellExecute = false, 
                CreateNoWindow = true, 
                 RedirectStandardOutput = true, 
                                Arguments = string.Format("\"{0}\"{1} -output \"{2}\" rem IncrediBuild_OutputFile \"{2}\" rem IncrediBuild_OutputDir \"{3}\"", _fileName, _commandLine, _output, Path.GetDirectoryName(_output)) };
            var process = new Process();
            process.StartInfo = psi;
            process.EnableRaisingEvents = true;
            process.Start();

            // Read the lines here so we can reduce contention on the log object.
            List<String> messages = new List<string>();
            // Output is drained before WaitForExit, since waiting first can hang once the pipe
            // buffer fills; standard error is not redirected.
            while (!process.StandardOutput.EndOfStream)
            {
                string line = process.StandardOutput.ReadLine();
                messages.Add(line);
            }

            LogErrorData logData;
            lock (lockObject)
            {
                foreach (string line in messages)
                {
                    Log.LogMessage(MessageImportance.High, line);
                    logData = LogUtility.TryParseError(line);
                    if (logData != null)
                    {
                        // Error lines are logged twice: as the plain message above and as an error
                        // whose parsed line is both the start and end line, at column 0.
                        Log.LogError("subcategory", "errorCode", "helpKeyword", logData.FilePath, logData.LineNumber, 0, logData.LineNumber, 0, logData.Message);
                    }
                }
            }

            process.WaitForExit();
            if (process.ExitCode != 0)
            {
                _successful = false;
            }
            process.Dispose();

            _completed = true;
        }
    }
}
