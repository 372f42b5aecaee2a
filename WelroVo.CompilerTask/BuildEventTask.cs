using System;
using Microsoft.Build.Utilities;
using Microsoft.Build.Framework;


namespace WelroVo.CompilerTask
{
    /// <summary>
    /// A custom task to execute an arbitrary command line
    /// operation that does not require detailed arguments or transformation of
    /// input specific to this project.
    /// This task will wait for completion of the command and log an error
    /// based on the return code.
    /// </summary>
    public class BuildEventTask : ToolTask
    {
        private string _commandLine;

        private bool _shouldPerform;

        /// <summary>
        /// Initializes a new instance of the BuildEventTask class.
        /// </summary>
        public BuildEventTask()
        {
            // Run the command line through the command processor, so shell syntax such as
            // redirection, chaining and built-in commands works in CommandLine.
            this.UseCommandProcessor = true;
        }

        public string CommandLine
        {
            get { return _commandLine; }
            set { _commandLine = value; }
        }

        public bool ShouldPerform
        {
            get { return _shouldPerform; }
            set { _shouldPerform = value; }
        }

        protected override string ToolName
        {
            // There is no separate executable; with the command processor enabled, the command
            // line itself is what gets run.
            get { return String.Empty; }
        }

        protected override MessageImportance StandardOutputLoggingImportance
        {
            // Command output is logged at High importance so post-build output appears at normal
            // verbosity.
            get { return MessageImportance.High; }
        }

        protected override string GenerateFullPathToTool()
        {
            return String.Empty;
        }

        public override bool Execute()
        {
            bool success;
            try
            {

                // A disabled or blank command counts as success, so the build continues.
                if (!ShouldPerform || string.IsNullOrWhiteSpace(this.CommandLine))
                {
                    return true;
                }

                success = base.Execute();

            }
            catch
            {
                // Any exception becomes a failed result instead of propagating to MSBuild.
                success = false;
            }
            return success;
        }

        protected override string GenerateCommandLineCommands()
        {
            return this.CommandLine;
        }


    }
}
