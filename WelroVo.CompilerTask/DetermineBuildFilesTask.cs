/*
 * Decides which script sources are out of date and hands them back to MSBuild through the
 * BuildFiles output, without compiling anything. For each source it derives the expected .sco path
 * under ProjectPath and OutputPath and the .sd path under DependencyPath, then applies a chain of
 * timestamp checks in which the first match selects the file. The result keeps the order of
 * SourceFiles, and the counts of selected and up-to-date files are logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Build.Utilities;
using Microsoft.Build.Framework;

namespace WelroVo.CompilerTask
{
    /// <summary>
    /// Selects the sources that need compiling and returns them in BuildFiles. These rules mirror
    /// WelroVoCompilerTask.Execute and must be kept in step with it.
    /// </summary>
    public class DetermineBuildFilesTask : Task
    {
        private string[] _sourceFiles;
        private string _outputPath;
        private string _projectPath;
        private bool _compileToConfigurationFolder;
        private string _msBuildProjectFilePath;
        private bool _buildingSelection;


        public DetermineBuildFilesTask()
        { }
        public string[] SourceFiles
        {
            get { return _sourceFiles; }
            set
            {
                _sourceFiles = value;
            }
        }

        public string OutputPath
        {
            get
            { return _outputPath; }
            set
            {
                _outputPath = value;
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
        /// Folder holding the .sd files; read only when the earlier rules have not already selected
        /// a file.
        /// </summary>
        public string DependencyPath
        {
            get; set;
        }

        [Output]
        public ITaskItem[] BuildFiles
        {
            get; set;
        }

        public override bool Execute()
        {

            try
            {
                FileInfo projectInfo = new FileInfo(this.MsBuildProjectFilePath);
                // Stays DateTime.MinValue when the project file is missing; even a missing .sco
                // reports a later time, so the project-file rule then never selects anything.
                DateTime projectUpdated = new DateTime();
                if (projectInfo.Exists)
                    projectUpdated = projectInfo.LastWriteTime;
                List<string> buildList = new List<string>();

                foreach (var f in this.SourceFiles)
                {
                    // Only the file name is kept, so same-named sources in different folders map
                    // to one .sco; FilenameValidationTask reports that case.
                    string scofile = Path.Combine(this.ProjectPath, this.OutputPath, Path.GetFileName(f));
                    scofile = Path.ChangeExtension(scofile, ".sco");
                    var sourceInfo = new FileInfo(f);

                    // do not build file unless a member of build set
                    bool addToBuildSet = false;
                    // A selection build takes every listed source regardless of timestamps.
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
                            // Example: a .sco written at 10:00, a source at 09:00 and a .sd
                            // refreshed at 10:05 after a header change select the file here; a
                            // missing .sd selects it too.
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

                bool successful = true;
                // Items carry only the path, in selection order; an empty list gives an empty
                // array.
                BuildFiles = new TaskItem[buildList.Count];
                for (int i = 0; i < buildList.Count; i++)
                {
                    var item = new TaskItem(buildList[i]);
                    BuildFiles[i] = item;
                }
                 
                System.Threading.Thread.Sleep(100);
                
                // Example: 5 sources with 2 selected logs "Compiling 2 files, 3 files
                // up-to-date...".
                var logMsg = String.Format("Compiling {0} files, {1} files up-to-date...", buildList.Count, SourceFiles.Length - buildList.Count);
                Log.LogMessage(MessageImportance.High, logMsg);

                System.Threading.Thread.Sleep(100);

                return successful;
            }
            catch(Exception exc)
            {
                // Any exception, such as from a null SourceFiles or MsBuildProjectFilePath, is
                // logged as an error and the task fails.
                Log.LogErrorFromException(exc);
                return false;
            }
        }

    }
}
