/*
 * Pastes 3D models held as text on the clipboard into the edit window's active layer, as an
 * undoable change command. Do parses the clipboard string into a Viewport3D and adds each model
 * from its first ModelVisual3D's Model3DGroup to the document. It also records those models in a
 * list that Undo and Redo share: Undo removes the recorded models, and Redo adds them back. Each
 * step clears the selection first.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using Aurora.Edit3D.Abstracts;

namespace Aurora.Edit3D.Commands
{
    /// <summary>
    /// 粘贴命令
    /// </summary>
    public class PasteCommand3D : AbstractCommand3D
    {
        /// <summary>
        /// Holds only the models from the most recent successful Do, because Do clears it before
        /// parsing.
        /// </summary>
        private List<Model3D> _pastedModels = new List<Model3D>();
        public PasteCommand3D()
        {
            _DisplayName = "Paste 3D Objects To Clipboard";
            _CommandType = Interfaces.CommandType.Change;
        }

        /// <summary>
        /// 当剪贴板中包含字符数据时可用
        /// </summary>
        public override bool IsEnabled
        {
            get
            {
                string clipText = Clipboard.GetDataObject().GetData(typeof(String)) as String;
                // Text that is only whitespace counts as empty, so the command stays disabled.
                return clipText != null && clipText.Trim() != "";
            }
        }

        /// <summary>
        /// 执行粘贴命令
        /// </summary>
        public override bool Do()
        {
            // When the base refuses, the earlier paste list is kept intact.
            if (!base.Do()) return false;
            _pastedModels.Clear();
            string retStr = Clipboard.GetDataObject().GetData(typeof(String)) as String;
            Viewport3D v3dPaste = Tools.Utility.SerializerHelper.ParseXAMLStringFromClipBoard_3D(retStr);
            // Text that is not 3D models has already been reported by the parser; nothing is pasted.
            if (v3dPaste == null) return false;
            EditWindow3D.SelectionService.Clear();
            // The clipboard models come back as the children of the Model3DGroup in the
            // viewport's ModelVisual3D.
            foreach (var so in ((v3dPaste.Children[0] as ModelVisual3D).Content as Model3DGroup).Children)
            {
                // Each model is recorded right after it is added, so Undo removes exactly what was
                // added.
                EditWindow3D.AuroraDocument.AddElement(this.EditWindow3D.ActiveLayer, so, true, false);
                _pastedModels.Add(so);
            }
            return true;
        }

        /// <summary>
        /// 撤销命令
        /// </summary>
        public override void Undo()
        {
            base.Undo();
            EditWindow3D.SelectionService.Clear();
            foreach (var so in _pastedModels)
            {
                EditWindow3D.AuroraDocument.RemoveElement(so);
            }
        }

        /// <summary>
        /// 重做命令
        /// </summary>
        public override void Redo()
        {
            EditWindow3D.SelectionService.Clear();
            foreach (var so in _pastedModels)
            {
                // Models go to whichever layer is active at redo time, which can differ from the
                // layer used by Do.
                EditWindow3D.AuroraDocument.AddElement(this.EditWindow3D.ActiveLayer, so, true, false);
            }
        }
    }
}
