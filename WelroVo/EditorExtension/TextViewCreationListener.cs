/*
 * Attaches editor support to every editable view of code content. When a view is created, it gets
 * one ErrorHelper, built lazily and stored in the view's property bag so a later call for the same
 * view reuses it. The view is then registered with the shared Project instance. MEF fills the
 * imported services before the editor calls TextViewCreated.
 */
using System;
using System.ComponentModel.Composition;

using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;
using Microsoft.VisualStudio.Text;
using LORVIVIO.WelroVo;

namespace WelroVo.EditorExtension
{
    [Export(typeof(IWpfTextViewCreationListener))]
    [ContentType("code")]
    [TextViewRole(PredefinedTextViewRoles.Editable)]
    internal class TextViewCreationListener : IWpfTextViewCreationListener
    {
        [Import]
        internal ITextBufferFactoryService TextBufferFactoryService { get; set; }

        [Import]
        internal Microsoft.VisualStudio.Text.Adornments.IErrorProviderFactory SquiggleProviderFactory { get; set; }

        /// <summary>
        /// Imported under the shell's service-provider contract and passed on to each ErrorHelper.
        /// </summary>
        [Import(typeof(Microsoft.VisualStudio.Shell.SVsServiceProvider))]
        private IServiceProvider ServiceProvider { get; set; }

        /// <summary>
        /// Runs for every editable code view, not only WelroVo ones.
        /// </summary>
        public void TextViewCreated(IWpfTextView textView)
        {
            textView.Properties.GetOrCreateSingletonProperty<ErrorHelper>(
                () => new ErrorHelper(textView, SquiggleProviderFactory, ServiceProvider));
                                                                    
            // Adds the IWpfTextView to the project.
            Project.Instance.AddView(textView);
        }
    }
}
