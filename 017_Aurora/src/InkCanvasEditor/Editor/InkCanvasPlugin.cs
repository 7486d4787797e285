using System;
using System.Collections.Generic;
using Aurora.Interfaces;
using System.Windows.Controls;

namespace Aurora.InkCanvasEditor.Editor
{
    /// <summary>
    /// Plug-in entry point that registers InkCanvasEditor as the editor the designer uses for
    /// InkCanvas objects.
    /// </summary>
    class InkCanvasPlugin : IAuroraPlugin
    {
        private IAuroraDesigner _DesignPanel;

        /// <summary>
        /// Registers the ink canvas editor with the designer.
        /// </summary>
        public void Initialize(IAuroraDesigner designer)
        {
            _DesignPanel = designer;
            // Only InkCanvas is listed, so this editor is never offered for any other element
            // type.
            List<Type> supportedTypes = new List<Type>();
            supportedTypes.Add(typeof(InkCanvas));
            //The first parameter is the Editor class in plugin. The second and third are to be shown in the Document properties panel.
            _DesignPanel.EditorRegistrationService.RegisterEditor(typeof(InkCanvasEditor), "Ink Canvas Editor"
                , supportedTypes , true);
            
        }
    }
}
