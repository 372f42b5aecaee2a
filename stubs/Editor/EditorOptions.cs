// Stand-in for the editor's options service (the IDE exports the real one): per buffer options
// holding the tab size. Nothing here changes an option, so OptionChanged never fires. Other members
// throw NotSupportedException.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;

namespace WelroVo.EditorStandIn
{
    [Export(typeof(IEditorOptionsFactoryService))]
    public class EditorOptionsFactory : IEditorOptionsFactoryService
    {
        public IEditorOptions GlobalOptions => throw new NotSupportedException();

        public IEditorOptions GetOptions(IPropertyOwner scope)
        {
            return scope.Properties.GetOrCreateSingletonProperty(() => new EditorOptions());
        }

        public IEditorOptions CreateOptions() => throw new NotSupportedException();
    }

    public class EditorOptions : IEditorOptions
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>
        {
            { DefaultOptions.TabSizeOptionId.Name, 4 },
        };

        public event EventHandler<EditorOptionChangedEventArgs> OptionChanged { add { } remove { } }

        public T GetOptionValue<T>(EditorOptionKey<T> key) => (T)GetOptionValue(key.Name);
        public T GetOptionValue<T>(string optionId) => (T)GetOptionValue(optionId);

        public object GetOptionValue(string optionId)
        {
            object value;
            // Any option but the tab size throws here. The real editor options return the
            // registered default for every defined option, so reading another option fails only in
            // this stub.
            if (!_values.TryGetValue(optionId, out value))
                throw new ArgumentException("Unknown option " + optionId, nameof(optionId));
            return value;
        }

        public void SetOptionValue<T>(EditorOptionKey<T> key, T value) => throw new NotSupportedException();
        public void SetOptionValue(string optionId, object value) => throw new NotSupportedException();
        public bool IsOptionDefined(string optionId, bool localScopeOnly) => throw new NotSupportedException();
        public bool IsOptionDefined<T>(EditorOptionKey<T> key, bool localScopeOnly) => throw new NotSupportedException();
        public bool ClearOptionValue(string optionId) => throw new NotSupportedException();
        public bool ClearOptionValue<T>(EditorOptionKey<T> key) => throw new NotSupportedException();
        public IEnumerable<EditorOptionDefinition> SupportedOptions => throw new NotSupportedException();
        public IEditorOptions GlobalOptions => throw new NotSupportedException();
        public IEditorOptions Parent { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
    }
}
