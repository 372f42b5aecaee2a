/*
 * Runs whole builds of a small script project through `dotnet msbuild` and checks their exit
 * codes, console output and the files they leave. ScriptProject writes a project file into a fresh
 * temporary folder. That file points CompilerExecutable and the imported targets at files beside
 * the test assembly, and any extra properties are spliced into the Debug group. Each test writes
 * its sources through NewProject, builds one or more times, and asserts on the summary lines,
 * error messages and output files. Up-to-date checks follow file times, so Touch waits before
 * moving a time forward. Two tests call SourceDependencyTracerTask and LoggingUtility directly,
 * without a build.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using WelroVo.CompilerTask;
using Xunit;

namespace WelroVo.Tests
{
    /// <summary>
    /// A script project in a new folder, built by `dotnet msbuild` through WelroVo.targets with the
    /// stand-in compiler.
    /// </summary>
    class ScriptProject
    {
        /// <summary>
        /// Each ScriptProject gets its own folder, so tests never share sources, bin outputs or obj
        /// files.
        /// </summary>
        public readonly string Folder = TestFiles.NewFolder();

        public ScriptProject(string properties = "")
        {
            // The compiler and WelroVo.targets are looked up in the test's base directory, so both
            // must be copied to the test output.
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            // The properties string lands inside the Debug group after the defaults, and a later
            // property of the same name wins; passing
            // "<IncludeDirectories>include;missing</IncludeDirectories>" replaces the default.
            // Configuration falls back to Debug, so a plain build uses that group.
            Write("scripts.scproj", $@"<Project DefaultTargets=""Build"">
  <PropertyGroup>
    <Configuration Condition=""'$(Configuration)' == ''"">Debug</Configuration>
  </PropertyGroup>
  <PropertyGroup Condition=""'$(Configuration)' == 'Debug'"">
    <CompilerExecutable>{Path.Combine(bin, "welrovoc")}</CompilerExecutable>
    <OutputPath>bin/</OutputPath>
    <IncludeDirectories>include</IncludeDirectories>
    {properties}
  </PropertyGroup>
  <ItemGroup>
    <Compile Include=""src/**/*.sc"" />
    <Header Include=""include/*.sch"" />
  </ItemGroup>
  <Import Project=""{Path.Combine(bin, "WelroVo.targets")}"" />
</Project>");
        }

        public string ProjectFile => Path.Combine(Folder, "scripts.scproj");

        /// <summary>
        /// Resolves a project-relative path such as "bin/main.sco" under Folder.
        /// </summary>
        public string Path_(string relative) => Path.Combine(Folder, relative);

        public void Write(string relative, string text)
        {
            var path = Path_(relative);
            // Creates missing parent folders, so nested paths like "src/more/main.sc" can be
            // written in one call.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// Makes a file newer than everything built so far.
        /// </summary>
        public void Touch(string relative)
        {
            // Sleeping past one second first makes the new write time fall in a later second than
            // any output already built, even where file times keep only whole seconds.
            Thread.Sleep(1100);
            File.SetLastWriteTime(Path_(relative), DateTime.Now);
        }

        public (int exitCode, string output) Build(string arguments = "")
        {
            // -nodeReuse:false leaves no MSBuild node process running after each build; extra
            // arguments, such as a target or properties, are appended as given.
            var psi = new ProcessStartInfo("dotnet", $"msbuild \"{ProjectFile}\" -nologo -nodeReuse:false {arguments}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = Folder,
            };
            using (var process = Process.Start(psi))
            {
                // All output is read before waiting for exit, because waiting first can block once
                // the child fills the redirected output pipe.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output);
            }
        }
    }

    public class BuildTests
    {
        /// <summary>
        /// main.sc and other.sc both have a USING of game.sch, so a change to the header must
        /// rebuild both.
        /// </summary>
        const string Header = "CONST_INT LIMIT 3\nNATIVE PROC WAIT(INT ms)\n";
        const string Main = "USING \"game.sch\"\nSCRIPT\n  WAIT(LIMIT)\nENDSCRIPT\n";
        const string Other = "USING \"game.sch\"\nPROC RUN()\n  WAIT(1)\nENDPROC\n";

        /// <summary>
        /// Returns a project with one header and two sources that include it; tests add further
        /// files before building.
        /// </summary>
        static ScriptProject NewProject(string properties = "")
        {
            var project = new ScriptProject(properties);
            project.Write("include/game.sch", Header);
            project.Write("src/main.sc", Main);
            project.Write("src/other.sc", Other);
            return project;
        }

        [Fact]
        public void FirstBuildCompilesAllAndSecondFindsThemUpToDate()
        {
            var project = NewProject();

            // The first build compiles both sources and the second finds both outputs current;
            // touching only main.sc then gives 1 compiled and 1 up-to-date.
            var first = project.Build();
            Assert.Equal(0, first.exitCode);
            Assert.Contains("Compiled 2 files, 0 files up-to-date...", first.output);
            Assert.True(File.Exists(project.Path_("bin/main.sco")));
            Assert.True(File.Exists(project.Path_("bin/other.sco")));

            var second = project.Build();
            Assert.Contains("Compiled 0 files, 2 files up-to-date...", second.output);

            project.Touch("src/main.sc");
            Assert.Contains("Compiled 1 files, 1 files up-to-date...", project.Build().output);
        }

        [Fact]
        public void TouchedHeaderRebuildsEveryUser()
        {
            var project = NewProject();
            // alone.sc has no USING, so after the header is touched it stays up-to-date while
            // main.sc and other.sc rebuild: 2 compiled, 1 up-to-date.
            project.Write("src/alone.sc", "SCRIPT\nENDSCRIPT\n");
            project.Build();

            project.Touch("include/game.sch");
            var output = project.Build().output;

            Assert.Contains("Compiled 2 files, 1 files up-to-date...", output);
            Assert.Contains("Compiled main.sc", output);
            Assert.Contains("Compiled other.sc", output);
        }

        [Fact]
        public void SyntaxErrorFailsTheBuildAtItsFileAndLine()
        {
            var project = NewProject();
            project.Write("src/broken.sc", "SCRIPT\n  INT x =\nENDSCRIPT\n");

            var result = project.Build();

            Assert.NotEqual(0, result.exitCode);
            Assert.Contains("src/broken.sc(3-3): subcategory error errorCode: mismatched input 'ENDSCRIPT'", result.output);
        }

        [Fact]
        public void PreviewCopiesEachCompiledScript()
        {
            // Only this project sets PreviewFolderPath; the Preview target copies each compiled
            // .sco into that folder.
            var project = NewProject("<PreviewFolderPath>preview/</PreviewFolderPath>");

            var result = project.Build("-t:Preview");

            Assert.Equal(0, result.exitCode);
            Assert.True(File.Exists(project.Path_("preview/main.sco")));
            Assert.True(File.Exists(project.Path_("preview/other.sco")));

            // A second project without PreviewFolderPath checks the message Preview gives when it
            // has no folder to copy into.
            var unset = NewProject();
            Assert.Contains("PreviewFolderPath not set", unset.Build("-t:Preview").output);
        }

        [Fact]
        public void SelectionBuildsOnlyTheSelectedFiles()
        {
            var project = NewProject();
            project.Build();

            // SelectedFiles names one project-relative source. After the full build only other.sc
            // is compiled, and main.sc is left out of the counts entirely: 1 compiled, 0
            // up-to-date.
            var result = project.Build("-t:BuildSelection -p:SelectedFiles=src/other.sc");

            Assert.Contains("Compiled other.sc", result.output);
            Assert.DoesNotContain("Compiled main.sc", result.output);
            Assert.Contains("Compiled 1 files, 0 files up-to-date...", result.output);
        }

        [Fact]
        public void BuildEachFileCompilesTheOutOfDateFilesOneACall()
        {
            var project = NewProject();

            // BuildEachFile reports with "Compiling" rather than "Compiled", and for Debug it
            // writes its dependency files under obj/debug.
            var first = project.Build("-t:BuildEachFile");
            Assert.Equal(0, first.exitCode);
            Assert.Contains("Compiling 2 files, 0 files up-to-date...", first.output);
            Assert.True(File.Exists(project.Path_("bin/other.sco")));
            // The dependency files: the header's .d and a .sd stamp for each source.
            Assert.True(File.Exists(project.Path_("obj/debug/game.d")));
            // The .sd stamp holds the source's project-relative path; Trim drops any line ending
            // written after it.
            Assert.Equal("src/main.sc", File.ReadAllText(project.Path_("obj/debug/main.sd")).Trim());

            Assert.Contains("Compiling 0 files, 2 files up-to-date...", project.Build("-t:BuildEachFile").output);

            // Touching the header puts both users out of date again, as in a full build.
            project.Touch("include/game.sch");
            Assert.Contains("Compiling 2 files, 0 files up-to-date...", project.Build("-t:BuildEachFile").output);
        }

        [Fact]
        public void DuplicateFileNamesFailTheBuild()
        {
            var project = NewProject();
            // Both files would produce bin/main.sco, because outputs are named by file name alone,
            // and the build fails with the duplicate message.
            project.Write("src/more/main.sc", "SCRIPT\nENDSCRIPT\n");

            var result = project.Build();

            Assert.NotEqual(0, result.exitCode);
            Assert.Contains("A duplicate filename 'main.sc' has been detected", result.output);
        }

        [Fact]
        public void PreAndPostBuildCommandsRun()
        {
            // &gt; is the XML escape for '>', so each command redirects echo into a file. Only the
            // pre-build step is switched on, so pre.txt must appear and post.txt must not.
            var project = NewProject(@"<PreBuildCommandLine>echo pre &gt; pre.txt</PreBuildCommandLine>
    <UsePreBuildStep>True</UsePreBuildStep>
    <PostBuildCommandLine>echo post &gt; post.txt</PostBuildCommandLine>
    <UsePostBuildStep>False</UsePostBuildStep>");

            Assert.Equal(0, project.Build().exitCode);

            Assert.True(File.Exists(project.Path_("pre.txt")));
            Assert.False(File.Exists(project.Path_("post.txt")));
        }

        [Fact]
        public void MissingCompilerIsReported()
        {
            // The path has no file behind it; the build fails and names that path in its message.
            var project = NewProject("<CompilerExecutable>/nowhere/welrovoc</CompilerExecutable>");

            var result = project.Build();

            Assert.NotEqual(0, result.exitCode);
            Assert.Contains("Compiler Executable not found at /nowhere/welrovoc.", result.output);
        }

        [Fact]
        public void DependencyTracingReportsUnresolvedUsingsAndMissingIncludeFolders()
        {
            // The folder 'missing' is listed but never created, and lost.sc uses a header that no
            // include folder holds; both are reported in the build output.
            var project = NewProject("<IncludeDirectories>include;missing</IncludeDirectories>");
            project.Write("src/lost.sc", "USING \"nothere.sch\"\nSCRIPT\nENDSCRIPT\n");

            var output = project.Build().output;

            Assert.Contains("Unable to resolve using statement 'nothere.sch'.", output);
            Assert.Contains("Unable to find the included directory 'missing'", output);
        }

        [Fact]
        public void TracingAgainInTheSameProcessFollowsAnIncludeAddedSince()
        {
            var project = NewProject();
            project.Write("include/extra.sch", "CONST_INT MORE 1\n");
            // A fresh task for each call, given absolute paths for the include folder, the one
            // source and the obj output.
            SourceDependencyTracerTask NewTracer() => new SourceDependencyTracerTask
            {
                IncludeDirectories = project.Path_("include"),
                SourceFiles = new[] { project.Path_("src/main.sc") },
                OutputPath = project.Path_("obj"),
            };
            // Creates obj before the task writes its dependency files there.
            Directory.CreateDirectory(project.Path_("obj"));
            Assert.True(NewTracer().Execute());

            // The header gains a USING of extra.sch after the first trace, so the second trace in
            // the same process has to follow the new include and write extra.d.
            project.Write("include/game.sch", "USING \"extra.sch\"\n" + Header);
            // Setting the time a minute ahead makes the header newer than anything from the first
            // run without sleeping.
            File.SetLastWriteTime(project.Path_("include/game.sch"), DateTime.Now.AddMinutes(1));
            Assert.True(NewTracer().Execute());

            Assert.True(File.Exists(project.Path_("obj/extra.d")));
        }

        [Fact]
        public void IncludePathsWithSpacesReachTheCompilerWhole()
        {
            // IncludeFile contains a space. The compiler is swapped for a shell script that echoes
            // each argument in brackets, so "arg[my defs/defs.sch]" appears only if the path
            // arrived as a single argument.
            var project = NewProject("<IncludeFile>my defs/defs.sch</IncludeFile>");
            var compiler = project.Path_("echo-args");
            File.WriteAllText(compiler, "#!/bin/sh\nfor a in \"$@\"; do echo \"arg[$a]\"; done\n");
            // The script needs its execute bit to run as the compiler, so this test depends on
            // chmod and /bin/sh.
            Process.Start("chmod", $"+x \"{compiler}\"").WaitForExit();

            var output = project.Build($"-p:CompilerExecutable=\"{compiler}\"").output;

            Assert.Contains("arg[my defs/defs.sch]", output);
        }

        [Fact]
        public void CompilerErrorLinesAreRead()
        {
            var utility = new LoggingUtility();

            var header = utility.TryParseError("Error: inc/game.sch(12) : unknown name");
            Assert.Equal("inc/game.sch", header.FilePath);
            Assert.Equal(12, header.LineNumber);
            Assert.Equal("unknown name", header.Message);

            Assert.Equal("src/a.sc", utility.TryParseError("Error: src/a.sc(4) : x").FilePath);
            // A header name inside the message does not become the file path; the path is taken
            // from before the parenthesis.
            var headerInMessage = utility.TryParseError("Error: src/a.sc(7) : cannot open game.sch");
            Assert.Equal("src/a.sc", headerInMessage.FilePath);
            Assert.Equal(7, headerInMessage.LineNumber);
            Assert.Equal("cannot open game.sch", headerInMessage.Message);
            Assert.Equal(0, utility.TryParseError("Error: src/a.sc : no line").LineNumber);
            Assert.Null(utility.TryParseError("Error: src/a.sc(4) no colon"));
            Assert.Null(utility.TryParseError("Warning: src/a.sc(4) : x"));
        }
    }
}
