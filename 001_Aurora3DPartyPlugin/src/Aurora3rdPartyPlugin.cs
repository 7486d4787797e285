/*
 * Adds a "3rd Party" group to the designer toolbox, with an entry that imports a control type from
 * a chosen assembly. OnInitialize registers the "Add Avalon Control" entry and hooks its click to
 * ImportPlugIn. ImportPlugIn runs a file dialog, then a type explorer given the chosen path, and
 * registers the created control's type as a new entry in the same group. Cancelling either dialog
 * ends the import with no change, and any exception is shown in a message box.
 */
using System;
using Aurora.Common.Abstracts;
using Aurora.Tools;
using Aurora.Tools.FolderExplorer;
using Aurora.Interfaces;
using System.Windows;

//*****************************************************************************
/// <summary>
/// Plugin that adds third party Avalon controls to the designer toolbox.
/// </summary>
//*****************************************************************************
namespace Aurora3DPartyPlugin
{
    public class Aurora3rdPartyPlugin : PluginAbstractBase
    {

        //*****************************************************************************
        /// <summary>
        /// Initializes a new instance of the <see cref="Aurora3rdPartyPlugin"/> class.
        /// </summary>
        //*****************************************************************************
        public Aurora3rdPartyPlugin()
            : base()
        {  
        }

        /// <summary>
        /// The command entry is registered with a null type; its click handler is what starts the
        /// import.
        /// </summary>
        protected override void OnInitialize()
        {
            IToolbox toolBox = _designer.SolutionExplorer.Toolbox;
            var importPlugInItem = toolBox.RegisterToolboxEntry("3rd Party", null, "Add Avalon Control", "AddAvalonControl.xaml", AuroraEditorType.Class);
            importPlugInItem._ToolboxItemClicked += new ToolboxItemClickedEventHandler(entry_ToolboxItemClicked);
        }

        /// <summary>
        /// The clicked entry is not used, so every click runs the same import.
        /// </summary>
        private void entry_ToolboxItemClicked(IToolboxEntry entry)
        {
            ImportPlugIn();
        }


        //*****************************************************************************
        /// <summary>
        /// Different plugin commands.
        /// </summary>
        //*****************************************************************************
        private enum PlugInCommand
        { 
            ImportPlugIn,
            CreatePlugIn
        }

        //*****************************************************************************
        /// <summary>
        /// Imports the plug in.
        /// </summary>
        //*****************************************************************************
        private void ImportPlugIn()
        {
            try
            {

                var dlg = new AuroraOpenSaveDialog(_designer.ThemeManager.ApplicationTheme.ResourceDictionary);
                dlg.Title = "Select 3rd Party Avalon Control";
                dlg.Filter = "Library,*.dll, Executable,*.exe,All Files,*.*";
                // GetValueOrDefault turns a null dialog result into false, so only an explicit
                // true continues.
                if (!dlg.ShowDialog().GetValueOrDefault())
                {
                    return;
                }

                TypeExplorer typeSelector = new TypeExplorer(_designer.ThemeManager.ApplicationTheme.ResourceDictionary);
                typeSelector.Owner = _designer.Owner;
                // The explorer receives the chosen file path before it is shown.
                typeSelector.assemblyPath = dlg.FileName;
                if (!typeSelector.ShowDialog().GetValueOrDefault())
                {
                    return;
                } 


                // The entry uses the runtime type of the instance the explorer created, and its
                // display name is that type's ToString, normally the namespace-qualified name.
                Type type = typeSelector.createdControl.GetType();

                IToolbox toolBox = _designer.SolutionExplorer.Toolbox;
                toolBox.RegisterToolboxEntry("3rd Party", type, type.ToString(), "AvalonControl.xaml" , AuroraEditorType.Class);
                // The toolbox is refreshed after registration so it reflects the new entry.
                toolBox.Refresh();


            }
            catch (Exception ex)
            {
                // Failures from either dialog or from registration all end here, and only the
                // exception message is shown.
                var MessageInfo = "The Avalon Control could not be loaded, reason was: " + ex.Message;
                Aurora.Tools.MessageBox.Show(MessageInfo);
            }
        }

       
    }
}
