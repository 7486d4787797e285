/*
 * Registers FlowDocumentEditor with the designer's editor registration service, under the name
 * "Flow Document Editor", as the editor for FlowDocument objects, and keeps a reference to the
 * designer.
 */
using System;
using System.Collections.Generic;
using Aurora.Interfaces;

namespace Aurora.FlowDocumentEditor.Editor
{
    internal class FlowDocumentPlugin : IAuroraPlugin
    {
        IAuroraDesigner _DesignPanel;

        public void Initialize(Interfaces.IAuroraDesigner designer)
        {
            _DesignPanel = designer;
            List<Type> types = new List<Type>();

            types.Add(typeof(System.Windows.Documents.FlowDocument));
            _DesignPanel.EditorRegistrationService.RegisterEditor(
                                typeof(Aurora.FlowDocumentEditor.Editor.FlowDocumentEditor),
                                 "Flow Document Editor",
                                 types, true);
        }
    }
}
