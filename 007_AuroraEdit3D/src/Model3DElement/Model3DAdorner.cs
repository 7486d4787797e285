using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Aurora.Edit3D.Commands;

namespace Aurora.Edit3D.Model3DElement
{
    /// <summary>
    /// The three handles (red X, green Y, blue Z) drawn over a selected model in the edit
    /// window's adorner viewport: arrows to move it, rings to rotate it, bars with a block at the
    /// end to scale it, as the window's TransformMode says. Dragging a handle changes the model
    /// live and hands the final transform to the element, which records it in the document.
    /// </summary>
    public class Model3DAdorner
    {
        public enum HandleType
        {
            X_AXIS,
            Y_AXIS,
            Z_AXIS
        }

        private static readonly Vector3D[] c_Axes = { new Vector3D(1, 0, 0), new Vector3D(0, 1, 0), new Vector3D(0, 0, 1) };
        private static readonly Color[] c_AxisColors = { Colors.Red, Colors.Lime, Colors.Blue };
        private static readonly Color c_HighlightColor = Colors.Yellow;

        private Model3DElement _Element;
        private EditWindow3D _EditWindow;
        private TransformMode _Mode;
        /// <summary>
        /// The handles, built one unit long about the origin and placed over the model by the
        /// group's transform.
        /// </summary>
        private Model3DGroup _Handles = new Model3DGroup();
        private Point3D _Center = new Point3D();
        private double _Size = 1;

        // State of the drag in progress.
        private Point _StartPoint;
        private Point3D _StartCenter;
        private double _StartSize;
        private Matrix3D _StartMatrix;

        public Model3DAdorner(Model3DElement element, EditWindow3D editWindow, TransformMode mode)
        {
            _Element = element;
            _EditWindow = editWindow;
            _Mode = mode;

            for (int i = 0; i < 3; i++)
            {
                AddHandles((HandleType)i);
            }

            _EditWindow.GetAdornerModelGroup().Children.Add(_Handles);
            // The handles follow the model whenever it changes, also on undo and redo.
            _Element.TargetModel.Changed += new EventHandler(TargetModel_Changed);
            Update();
        }

        /// <summary>
        /// Takes the handles out of the adorner viewport.
        /// </summary>
        public void Remove()
        {
            _Element.TargetModel.Changed -= new EventHandler(TargetModel_Changed);
            _EditWindow.GetAdornerModelGroup().Children.Remove(_Handles);
        }

        /// <summary>
        /// Centres the handles on the model's bounds and sizes them a little beyond it.
        /// </summary>
        public void Update()
        {
            Rect3D bounds = _Element.TargetModel.Bounds;
            if (!bounds.IsEmpty)
            {
                _Center = new Point3D(bounds.X + bounds.SizeX / 2, bounds.Y + bounds.SizeY / 2, bounds.Z + bounds.SizeZ / 2);
                _Size = Math.Max(Math.Max(bounds.SizeX, bounds.SizeY), bounds.SizeZ) * 0.75 + 10;
            }

            Matrix3D placement = Matrix3D.Identity;
            placement.Scale(new Vector3D(_Size, _Size, _Size));
            placement.Translate(new Vector3D(_Center.X, _Center.Y, _Center.Z));
            _Handles.Transform = new MatrixTransform3D(placement);
        }

        void TargetModel_Changed(object sender, EventArgs e)
        {
            Update();
        }

        #region Handle building

        /// <summary>
        /// Builds the handle of one axis along +Y and turns it onto its axis; every model of it is
        /// tagged with this adorner and the axis, which is how the edit window finds them.
        /// </summary>
        private void AddHandles(HandleType type)
        {
            PrimitiveFactory factory = new PrimitiveFactory();
            MeshGeometry3D shaft = new MeshGeometry3D();
            MeshGeometry3D end = null;

            switch (_Mode)
            {
                case TransformMode.TRANSLATE:
                    factory.CreateCylinder(ref shaft, new Point3D(0, 0, 0), 0.02, 0.85, 8);
                    end = new MeshGeometry3D();
                    factory.CreateCylinder(ref end, new Point3D(0, 0.85, 0), 0.06, 0.15, 8);
                    break;
                case TransformMode.ROTATE:
                    factory.CreateTorus(ref shaft, new Point3D(0, 0, 0), 1, 0.02, 32, 6);
                    break;
                case TransformMode.SCALE:
                    factory.CreateCylinder(ref shaft, new Point3D(0, 0, 0), 0.02, 0.9, 8);
                    end = new MeshGeometry3D();
                    factory.CreateBox(ref end, new Point3D(-0.06, 0.9, -0.06), 0.12, 0.12, 0.12);
                    break;
            }

            Transform3D toAxis = Transform3D.Identity;
            if (type == HandleType.X_AXIS)
                toAxis = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), -90));
            else if (type == HandleType.Z_AXIS)
                toAxis = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(1, 0, 0), 90));

            AddHandle(shaft, toAxis, type);
            if (end != null)
                AddHandle(end, toAxis, type);
        }

        private void AddHandle(MeshGeometry3D mesh, Transform3D toAxis, HandleType type)
        {
            GeometryModel3D handle = new GeometryModel3D(mesh, new DiffuseMaterial(new SolidColorBrush(c_AxisColors[(int)type])));
            handle.Transform = toAxis;

            Model3DAdornerTag tag = new Model3DAdornerTag();
            tag._Owner = this;
            tag._HandleType = type;
            Aurora3D.AssignTag3D(handle, tag);

            _Handles.Children.Add(handle);
        }

        #endregion

        #region Handle mouse input

        public void HandleMouseEnter(GeometryModel3D handle)
        {
            handle.Material = new DiffuseMaterial(new SolidColorBrush(c_HighlightColor));
        }

        public void HandleMouseLeave(GeometryModel3D handle)
        {
            Model3DAdornerTag tag = Aurora3D.GetTag3D(handle) as Model3DAdornerTag;
            handle.Material = new DiffuseMaterial(new SolidColorBrush(c_AxisColors[(int)tag._HandleType]));
        }

        public void HandleMouseLeftButtonDown(Point location, HandleType type)
        {
            _StartPoint = location;
            _StartCenter = _Center;
            _StartSize = _Size;
            _StartMatrix = _Element.BeginTransform();
        }

        public void HandleMouseMove(Point location, HandleType type)
        {
            _Element.PreviewTransform(DragMatrix(location, type));
        }

        public void HandleMouseLeftButtonUp(Point location, HandleType type)
        {
            _Element.CommitTransform(DragMatrix(location, type));
        }

        /// <summary>
        /// The model's matrix for the mouse at location. The mouse movement is measured along the
        /// handle as it appears on screen, in handle lengths: moving follows it in world units,
        /// scaling grows the model along the axis by that fraction; rotating turns the model about
        /// the axis through its centre, half a degree per pixel right or up.
        /// </summary>
        private Matrix3D DragMatrix(Point location, HandleType type)
        {
            Vector3D axis = c_Axes[(int)type];
            Vector mouse = location - _StartPoint;
            Vector screenAxis = Project(_StartCenter + axis * _StartSize) - Project(_StartCenter);
            double along = screenAxis.LengthSquared < 1 ? 0 : (mouse * screenAxis) / screenAxis.LengthSquared;

            Matrix3D matrix = _StartMatrix;
            switch (_Mode)
            {
                case TransformMode.TRANSLATE:
                    matrix.Translate(axis * along * _StartSize);
                    break;
                case TransformMode.ROTATE:
                    matrix.RotateAt(new Quaternion(axis, (mouse.X - mouse.Y) * 0.5), _StartCenter);
                    break;
                case TransformMode.SCALE:
                    double scale = Math.Max(0.01, 1 + along);
                    Vector3D scaleVector = new Vector3D(1, 1, 1) + axis * (scale - 1);
                    matrix.ScaleAt(scaleVector, _StartCenter);
                    break;
            }
            return matrix;
        }

        /// <summary>
        /// Where a world point shows in the edit window's viewport, seen through the editing
        /// camera (its FieldOfView is horizontal, as in WPF).
        /// </summary>
        private Point Project(Point3D point)
        {
            PerspectiveCamera camera = _EditWindow.GetEditor3DManager().PerspectiveCamera;
            double width = _EditWindow.ActiveLayer.ActualWidth;
            double height = _EditWindow.ActiveLayer.ActualHeight;

            Vector3D forward = camera.LookDirection;
            forward.Normalize();
            Vector3D right = Vector3D.CrossProduct(forward, camera.UpDirection);
            right.Normalize();
            Vector3D up = Vector3D.CrossProduct(right, forward);

            Vector3D toPoint = point - camera.Position;
            double depth = Vector3D.DotProduct(toPoint, forward);
            double scale = width / 2 / (depth * Math.Tan(camera.FieldOfView * Math.PI / 360));

            return new Point(width / 2 + Vector3D.DotProduct(toPoint, right) * scale,
                             height / 2 - Vector3D.DotProduct(toPoint, up) * scale);
        }

        #endregion
    }
}
