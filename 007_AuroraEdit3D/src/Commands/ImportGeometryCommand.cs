/*
 * Imports a 3D model picked in a file dialog into the document's active layer as a command that
 * can be undone. Do shows the dialog only on its first run and keeps the chosen model, so any
 * later Do adds that same model again without asking. Undo removes that model.
 */
using Aurora.Edit3D.Abstracts;
using Aurora.Edit3D.Dialogs;

namespace Aurora.Edit3D.Commands
{
    using System.Windows.Media.Media3D;

    public class ImportGeometryCommand : AbstractCommand3D
    {
        private Model3D _Target = null;
        /// <summary>
        /// Set after the first Do whether or not a file was chosen, so a cancelled import never
        /// shows the dialog again and keeps failing.
        /// </summary>
        private bool _bRanDialog = false;

        public ImportGeometryCommand()
        {
            _DisplayName = "Import Geometry";
        }

        public override bool Do()
        {
            bool bRet = base.Do();
            if (!bRet) return false;

            Common.AuroraDocument auroraDoc = EditWindow3D.AuroraDocument as Common.AuroraDocument;
            if (!_bRanDialog)
            {
                XAML3DFileImportDialog import = new XAML3DFileImportDialog(auroraDoc.DesignerPanel.ThemeManager.ApplicationTheme.ResourceDictionary);
                bool? result = import.ShowDialog();
                if (result == true)
                {
                    this._Target = import.Mesh;
                }
                _bRanDialog = true;
            }

            // If the dialog was cancelled, Do adds nothing and fails, so no step is recorded.
            if(_Target != null)
            auroraDoc.AddElement(EditWindow3D.ActiveLayer, _Target, true, false);

            return _Target != null;
        }

        public override void Undo()
        {
            base.Undo();
            if (_Target != null)
                ((EditWindow3D.AuroraDocument as Common.AuroraDocument)).RemoveElement(_Target, true, false);
        }
    }

}
