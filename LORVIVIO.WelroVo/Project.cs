using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.TextManager.Interop;

namespace LORVIVIO.WelroVo
{
    /// <summary>
    /// The script files of the open WelroVo projects, one SourceFile each. The language service
    /// adds the files of a project as it opens, the editor adds the views; the per-file requests of
    /// the language service are forwarded to the SourceFile of that path.
    /// </summary>
    public class Project
    {
        private static readonly Project _instance = new Project();
        private readonly Dictionary<string, SourceFile> _sourceFiles = new Dictionary<string, SourceFile>(StringComparer.OrdinalIgnoreCase);

        public static Project Instance
        {
            get { return _instance; }
        }

        public static bool IsScriptFile(string filePath)
        {
            var ext = Path.GetExtension(filePath ?? "").ToLowerInvariant();
            return ext == ".sc" || ext == ".sch";
        }

        /// <summary>
        /// Gives the SourceFile of the path, adding it when it is not there yet.
        /// </summary>
        public SourceFile AddSourceFile(string filePath)
        {
            lock (_sourceFiles)
            {
                SourceFile file;
                if (!_sourceFiles.TryGetValue(filePath, out file))
                {
                    file = new SourceFile(this, filePath);
                    _sourceFiles.Add(filePath, file);
                }
                return file;
            }
        }

        public void RemoveSourceFile(string filePath)
        {
            lock (_sourceFiles)
            {
                _sourceFiles.Remove(filePath);
            }
        }

        /// <summary>
        /// The editor calls this for every code view; only script documents join.
        /// </summary>
        public void AddView(IWpfTextView textView)
        {
            ITextDocument document;
            if (!textView.TextBuffer.Properties.TryGetProperty(typeof(ITextDocument), out document) || !IsScriptFile(document.FilePath))
                return;

            AddSourceFile(document.FilePath).TextView = textView;
        }

        public List<SourceFile> GetSourceFiles()
        {
            lock (_sourceFiles)
            {
                return _sourceFiles.Values.ToList();
            }
        }

        public bool GetSourceFileFromFilePath(string filePath, out SourceFile file)
        {
            lock (_sourceFiles)
            {
                return _sourceFiles.TryGetValue(filePath ?? "", out file);
            }
        }

        /// <summary>
        /// Finds a file by its name alone, as a USING statement names it.
        /// </summary>
        public bool GetSourceFileFromFileName(string fileName, out SourceFile file)
        {
            var name = fileName.ToLower();
            file = GetSourceFiles().FirstOrDefault(f => f.FileName == name);
            return file != null;
        }

        public bool GoToDefinition(string filePath, int line, int col, out TextSpan span, out string declarationFilePath)
        {
            SourceFile file;
            if (GetSourceFileFromFilePath(filePath, out file))
                return file.GoToDefinition(line, col, out span, out declarationFilePath);

            span = new TextSpan();
            declarationFilePath = null;
            return false;
        }

        public WelroVoTokenColor GetTokenColor(string filePath, int position, string text)
        {
            SourceFile file;
            if (GetSourceFileFromFilePath(filePath, out file))
                return file.GetTokenColor(position, text);
            return WelroVoTokenColor.Identifier;
        }

        public void GetDropDownTypesAndMembers(string filePath, ArrayList types, ArrayList members, int position, int line, ref int selectedType, ref int selectedMember)
        {
            SourceFile file;
            if (GetSourceFileFromFilePath(filePath, out file))
                file.GetDropDownTypesAndMembers(types, members, position, line, ref selectedType, ref selectedMember);
        }

        /// <summary>
        /// Whether the caret of the focused script view is on an identifier.
        /// </summary>
        public bool CurrentIsIdentifier()
        {
            var file = GetSourceFiles().FirstOrDefault(f => f.HasFocus);
            return file != null && file.CaretIsIdentifier();
        }

        public List<IdentifierContainer> FindAllReferences(string filePath)
        {
            SourceFile file;
            if (GetSourceFileFromFilePath(filePath, out file))
                return file.FindAllReferences();
            return new List<IdentifierContainer>();
        }
    }
}
