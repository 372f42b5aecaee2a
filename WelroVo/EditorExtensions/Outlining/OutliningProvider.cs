/*
 * Supplies the outlining tagger for WelroVo buffers by reading the buffer's editor options from
 * the imported factory and handing both to a new OutliningTagger.
 */
using System;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Tagging;
using Microsoft.VisualStudio.Utilities;

namespace WelroVo.EditorExtensions.Outlining
{
    /// <summary>
    /// Exported through MEF so the editor asks this provider for outlining tags on buffers whose
    /// content type is WelroVo.
    /// </summary>
    [Export(typeof(ITaggerProvider))]
    [TagType(typeof(IOutliningRegionTag))]
    [ContentType("WelroVo")]
    internal sealed class OutliningProvider : ITaggerProvider
    {
        #region Editor Settings

        [Import]
        private IEditorOptionsFactoryService EditorOptionsFactory {
            get { return _editorOptionsFactory; }
            set { _editorOptionsFactory = value; }
        }

        private IEditorOptionsFactoryService _editorOptionsFactory;

        #endregion

        public ITagger<T> CreateTagger<T>(ITextBuffer buffer)
            where T : ITag
        {
            IEditorOptions editorOptions = _editorOptionsFactory.GetOptions(buffer);
            Func<ITagger<T>> getTagger = () => new OutliningTagger(buffer, editorOptions) as ITagger<T>;
            
            // The tagger is cached in the buffer's property bag, keyed by ITagger<T>, so repeated
            // requests for one buffer return the same instance. Only one reparse timer then runs
            // per buffer, and the options captured on the first call are the ones it keeps.
            return buffer.Properties.GetOrCreateSingletonProperty(getTagger);
        }
    }
}
