/*
 * Holds the package, command-set, factory, library-manager and language identifiers as GUID
 * strings, with parsed Guid values for the two command sets, and defines event arguments that
 * carry an item id, a name and an optional text buffer. The string forms are compile-time
 * constants, so they can appear in attribute arguments, while the Guid fields serve code that
 * compares command groups at run time.
 */
using System;
using Microsoft.VisualStudio.Project;

namespace WelroVo.Project
{
    static class GuidList
    {
        public const string guidWelroVoProjectPkgString = "917904A4-941D-451A-B1A6-E8CD8679AECD";
        public const string guidWelroVoProjectCmdSetString = "1D16ACB5-3C1E-4A02-BC24-B1E2E3E39E25";
        public const string guidWelroVoProjectFactoryString = "61EA5E1A-02CA-4CEC-AA0C-B7544E811F38";

        public const string guidLibraryManagerServiceGuidString = "B4D46D35-DE84-4F16-B693-D043D4874D0E";
        public const string guidLibraryManagerGuidString = "7C0A2250-D002-4A94-B30E-688D53C8E339";
        public const string guidWelroVoLanguageString = "27269118-7CEE-46C1-8D8F-8D2397FF4AD5";

        public const string guidCompilePreviewCmdSetString = "d37e67c1-b5db-4da9-9d37-cb39277e68bc";

        /// <summary>
        /// Parsed once when the class is first used, so a malformed constant string would make that
        /// first use fail.
        /// </summary>
        public static readonly Guid guidWelroVoProjectCmdSet = new Guid(guidWelroVoProjectCmdSetString);
        public static readonly Guid guidCompilePreviewCmdSet = new Guid(guidCompilePreviewCmdSetString);
    }

    class HierarchyEventArgs : EventArgs
    {
        private uint _id;
        private string _name;
        Microsoft.VisualStudio.TextManager.Interop.IVsTextLines _buffer;

        public HierarchyEventArgs(uint id, string name)
        {
            _id = id;
            _name = name;
        }
        public Microsoft.VisualStudio.TextManager.Interop.IVsTextLines Buffer
        {
            get { return _buffer; }
            set { _buffer = value; }
        }
        public uint Id
        {
            get { return _id; }
        }
        public string Name
        {
            get { return _name; }
        }
    }
}
