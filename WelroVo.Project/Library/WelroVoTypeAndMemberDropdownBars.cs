using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.TextManager.Interop;
using System;
using System.Collections;

namespace WelroVo.Project.Library
{
    /// <summary>
    /// Fills the type and member navigation bars from the project model.
    /// </summary>
    class WelroVoTypeAndMemberDropdownBars : TypeAndMemberDropdownBars
    {
        /// <summary>
        /// Kept as the concrete type so its Project can be reached. The same object is passed to
        /// the base as the language service.
        /// </summary>
        private WelroVoLibraryManager welroVoLanguageService;

        /// <summary>
        /// Initializes a new instance of the <see cref="TypeAndMemberDropdownBars"/> class.
        /// </summary>
        /// <param name="languageService">The language service used for the factory.</param>
        public WelroVoTypeAndMemberDropdownBars(WelroVoLibraryManager languageService)
            : base(languageService)
        {
            welroVoLanguageService = languageService;
        }

        /// <summary>
        /// Synchronize the combo boxes preserving current logic.
        /// </summary>
        /// <param name="languageService">Language service instance.</param>
        /// <param name="textView">Current text view.</param>
        /// <param name="line">Line where the caret is.</param>
        /// <param name="col">Column in the line where the caret is.</param>
        /// <param name="dropDownTypes">Elements to be added to the left drop down.</param>
        /// <param name="dropDownMembers">Elements to be added to the right drop down.</param>
        /// <param name="selectedType">Pre-select the element in the left drop down.</param>
        /// <param name="selectedMember">Pre-select the element in the right drop down.</param>
        /// <returns>True if success.</returns>
        public override bool OnSynchronizeDropdowns(
            LanguageService languageService,
            IVsTextView textView,
            int line,
            int col,
            ArrayList dropDownTypes,
            ArrayList dropDownMembers,
            ref int selectedType,
            ref int selectedMember)
        {
            try
            {
                Source source = languageService.GetSource(textView);
                string fileName = source.GetFilePath();
                int pos;
                int virtualSpaces;

                // Converts the caret line and column into a buffer position. Virtual spaces past
                // the end of the line are ignored.
                textView.GetNearestPosition(line, col, out pos, out virtualSpaces);

                // Both lists are cleared first, so they hold only what the project adds.
                dropDownTypes.Clear();
                dropDownMembers.Clear();

                // The project also chooses which entries are preselected.
                welroVoLanguageService.Project.GetDropDownTypesAndMembers(fileName, dropDownTypes, dropDownMembers, pos, line, ref selectedType, ref selectedMember);

                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }
    }
}
