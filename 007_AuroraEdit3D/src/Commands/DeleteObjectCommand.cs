using System.Windows;
using System.Windows.Media.Media3D;
using Aurora.Common;
using Aurora.Edit3D.Abstracts;

namespace Aurora.Edit3D.Commands
{
    /// <summary>
    /// Undoable removal of TargetModel from the scene through the document; Undo puts it back
    /// under the parent it had.
    /// </summary>
    public class DeleteObjectCommand : AbstractCommand3D
    {
        private DependencyObject _Parent = null;

        public DeleteObjectCommand()
        {
            _DisplayName = "Delete 3D Object";
        }

        public override bool Do()
        {
            if (!base.Do()) return false;

            // The parent is captured before removal, so Undo can put the model back into the same
            // container.
            _Parent = AuroraParent.GetAuroraParent(TargetModel);
            return (EditWindow3D.AuroraDocument as AuroraDocument).RemoveElement(TargetModel, true, false);
        }

        public override void Undo()
        {
            base.Undo();
            (EditWindow3D.AuroraDocument as AuroraDocument).AddElement(_Parent, TargetModel, true, false);
        }
    }
}
