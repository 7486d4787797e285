using System.Windows;
using System.Windows.Media.Media3D;
using Aurora.Common.Abstracts;

namespace Aurora.Edit3D.Model3DElement
{
    /// <summary>
    /// The element editor of a GeometryModel3D in the 3D edit window: while attached it shows a
    /// Model3DAdorner for the window's TransformMode, and it writes the transforms the adorner
    /// produces through the document, so each drag is one undoable change. A light's marker model
    /// is edited the same way; the light shares the marker's transform and follows it.
    /// </summary>
    public class Model3DElement : AbstractElement
    {
        private Model3DAdorner _Adorner = null;
        private Matrix3D _StartMatrix;

        public Model3DElement(Model3D model)
            : base(model)
        {
            _bIsFrameworkElement = false;
        }

        public GeometryModel3D TargetModel
        {
            get { return DocumentObject as GeometryModel3D; }
        }

        private EditWindow3D EditWindow3D
        {
            get { return _auroraEditor as EditWindow3D; }
        }

        protected override void OnCreateAdorners()
        {
            _Adorner = new Model3DAdorner(this, EditWindow3D, EditWindow3D.TransformMode);
        }

        protected override void OnUpdateAdorners()
        {
            if (_Adorner != null)
                _Adorner.Update();
        }

        protected override void OnRemoveAdorners()
        {
            if (_Adorner != null)
            {
                _Adorner.Remove();
                _Adorner = null;
            }
        }

        /// <summary>
        /// Starts a drag and returns the model's matrix before it. A transform that cannot be
        /// changed in place (none, frozen, or not a matrix) is first swapped for a matrix transform
        /// of the same value; a light marker hands it on to its light, which shares it.
        /// </summary>
        internal Matrix3D BeginTransform()
        {
            MatrixTransform3D transform = TargetModel.Transform as MatrixTransform3D;
            if (transform == null || transform.IsFrozen)
            {
                transform = new MatrixTransform3D(TargetModel.Transform == null ? Matrix3D.Identity : TargetModel.Transform.Value);
                Model3D light = EditWindow3D.GetEditor3DManager().UIObjectMap.FindTarget(TargetModel);
                TargetModel.Transform = transform;
                if (light != null)
                    light.Transform = transform;
            }
            _StartMatrix = transform.Matrix;
            return _StartMatrix;
        }

        /// <summary>
        /// Shows the model with matrix while the drag goes on, without recording it.
        /// </summary>
        internal void PreviewTransform(Matrix3D matrix)
        {
            (TargetModel.Transform as MatrixTransform3D).Matrix = matrix;
        }

        /// <summary>
        /// Ends the drag: the matrix from before it is put back and the final one is set through
        /// the document, which records the change for undo.
        /// </summary>
        internal void CommitTransform(Matrix3D matrix)
        {
            MatrixTransform3D transform = TargetModel.Transform as MatrixTransform3D;
            transform.Matrix = _StartMatrix;
            _auroraDocument.SetValueOnElement(transform, MatrixTransform3D.MatrixProperty, matrix, true, true);
        }
    }
}
