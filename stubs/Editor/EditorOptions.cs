// Stand-in for the editor's options service (the IDE exports the real one): per buffer options
// holding the tab size, with the OptionChanged event. Other members throw NotSupportedException.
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
        public IEditorOptions GlobalOptions { get; } = new EditorOptions();

        public IEditorOptions GetOptions(IPropertyOwner scope)
        {
            return scope.Properties.GetOrCreateSingletonProperty(() => new EditorOptions());
        }

        public IEditorOptions CreateOptions() => new EditorOptions();
    }

    public class EditorOptions : IEditorOptions
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>
        {
            { DefaultOptions.TabSizeOptionId.Name, 4 },
        };

        public event EventHandler<EditorOptionChangedEventArgs> OptionChanged;

        public T GetOptionValue<T>(EditorOptionKey<T> key) => (T)GetOptionValue(key.Name);
        public T GetOptionValue<T>(string optionId) => (T)GetOptionValue(optionId);

        public object GetOptionValue(string optionId)
        {
            object value;
            if (!_values.TryGetValue(optionId, out value))
                throw new ArgumentException("Unknown option " + optionId, nameof(optionId));
            return value;
        }

        public void SetOptionValue<T>(EditorOptionKey<T> key, T value) => SetOptionValue(key.Name, value);

        public void SetOptionValue(string optionId, object value)
        {
            _values[optionId] = value;
            OptionChanged?.Invoke(this, new EditorOptionChangedEventArgs(optionId));
        }

        public bool IsOptionDefined(string optionId, bool localScopeOnly) => _values.ContainsKey(optionId);
        public bool IsOptionDefined<T>(EditorOptionKey<T> key, bool localScopeOnly) => _values.ContainsKey(key.Name);
        public bool ClearOptionValue(string optionId) => _values.Remove(optionId);
        public bool ClearOptionValue<T>(EditorOptionKey<T> key) => _values.Remove(key.Name);
        public IEnumerable<EditorOptionDefinition> SupportedOptions => throw new NotSupportedException();
        public IEditorOptions GlobalOptions => this;
        public IEditorOptions Parent { get => null; set => throw new NotSupportedException(); }
    }
}
