using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Aurora.Edit3D.Abstracts;
using Aurora.Edit3D.MathHelper;

namespace Aurora.Edit3D.Commands
{
    /// <summary>
    /// Base of the toolbox's "3D Objects" commands. The first Do arms the command and returns
    /// false, so nothing is recorded; the next click on the ground plane places the object
    /// CreateModel makes there by running the command through the window's command manager, which
    /// records it, and selects it. Undo removes the object and Redo adds the same one again.
    /// </summary>
    public abstract class CreateObjectCommand3D : AbstractCommand3D
    {
        protected abstract Model3D CreateModel(Point3D groundPoint);

        public override bool Do()
        {
            if (!base.Do()) return false;

            if (TargetModel == null)
                IsActive = true;
            else
                EditWindow3D.AuroraDocument.AddElement(EditWindow3D.ActiveLayer, TargetModel, true, false);
            return TargetModel != null;
        }

        public override void Undo()
        {
            base.Undo();
            if (TargetModel != null)
                (EditWindow3D.AuroraDocument as Common.AuroraDocument).RemoveElement(TargetModel, true, false);
        }

        public override Cursor MousePointer()
        {
            return Cursors.Cross;
        }

        public override void MouseDown(PerspectiveCamera camera, Point location)
        {
            // A click that misses the ground plane places nothing and the command stays armed.
            Point3D groundPoint = new Point3D();
            if (TargetModel != null || !EditWindow3D.GetEditor3DManager().FindInterfaceSelectionPoint(location, ref groundPoint))
                return;

            TargetModel = CreateModel(groundPoint);
            // No longer waiting for a click, so the window does not take the command up again when
            // it is recorded; it stays current until MouseUp.
            IsActive = false;
            EditWindow3D.CommandManager.ExecuteCommand(this);
            EditWindow3D.SelectElement(TargetModel);
        }

        public override void MouseUp(PerspectiveCamera camera, Point location)
        {
            if (TargetModel != null)
                OnCommandCompleted();
        }

        /// <summary>
        /// A movable transform placing the object at point, raised by lift above the ground.
        /// </summary>
        protected static MatrixTransform3D Placement(Point3D point, double lift)
        {
            Matrix3D matrix = Matrix3D.Identity;
            matrix.Translate(new Vector3D(point.X, point.Y + lift, point.Z));
            return new MatrixTransform3D(matrix);
        }

        protected static GeometryModel3D CreatePrimitive(MeshGeometry3D mesh, Point3D groundPoint, double lift)
        {
            GeometryModel3D model = new GeometryModel3D(mesh, new DiffuseMaterial(new SolidColorBrush(Colors.LightGray)));
            model.Transform = Placement(groundPoint, lift);
            return model;
        }
    }

    public class CreateCubeCommand : CreateObjectCommand3D
    {
        public CreateCubeCommand()
        {
            _DisplayName = "Create Cube";
        }

        protected override Model3D CreateModel(Point3D groundPoint)
        {
            MeshGeometry3D mesh = new MeshGeometry3D();
            new PrimitiveFactory().CreateBox(ref mesh, new Point3D(-25, -25, -25), 50, 50, 50);
            return CreatePrimitive(mesh, groundPoint, 25);
        }
    }

    public class CreateSphereCommand : CreateObjectCommand3D
    {
        public CreateSphereCommand()
        {
            _DisplayName = "Create Sphere";
        }

        protected override Model3D CreateModel(Point3D groundPoint)
        {
            MeshGeometry3D mesh = new MeshGeometry3D();
            new PrimitiveFactory().CreateSphere(ref mesh, new Point3D(0, 0, 0), 25, 6, 1);
            return CreatePrimitive(mesh, groundPoint, 25);
        }
    }

    public class CreateCylinderCommand : CreateObjectCommand3D
    {
        public CreateCylinderCommand()
        {
            _DisplayName = "Create Cylinder";
        }

        protected override Model3D CreateModel(Point3D groundPoint)
        {
            MeshGeometry3D mesh = new MeshGeometry3D();
            new PrimitiveFactory().CreateCylinder(ref mesh, new Point3D(0, -25, 0), 25, 50, 24);
            return CreatePrimitive(mesh, groundPoint, 25);
        }
    }

    public class CreateTorusCommand : CreateObjectCommand3D
    {
        public CreateTorusCommand()
        {
            _DisplayName = "Create Torus";
        }

        protected override Model3D CreateModel(Point3D groundPoint)
        {
            MeshGeometry3D mesh = new MeshGeometry3D();
            new PrimitiveFactory().CreateTorus(ref mesh, new Point3D(0, 0, 0), 25, 8, 24, 12);
            return CreatePrimitive(mesh, groundPoint, 8);
        }
    }

    /// <summary>
    /// Lights keep their place in their Transform, which Editor3DManager shares with the light's
    /// marker; their own Position and Direction stay local.
    /// </summary>
    public class CreateAmbientLightCommand : CreateObjectCommand3D
    {
        public CreateAmbientLightCommand()
        {
            _DisplayName = "Create Ambient Light";
        }

        protected override Model3D CreateModel(Point3D groundPoint)
        {
            AmbientLight light = new AmbientLight(Color.FromRgb(64, 64, 64));
            light.Transform = Placement(groundPoint, 25);
            return light;
        }
    }

    public class CreateDirectionalLightCommand : CreateObjectCommand3D
    {
        public CreateDirectionalLightCommand()
        {
            _DisplayName = "Create Directional Light";
        }

        protected override Model3D CreateModel(Point3D groundPoint)
        {
            DirectionalLight light = new DirectionalLight(Colors.White, new Vector3D(0, -1, -1));
            light.Transform = Placement(groundPoint, 100);
            return light;
        }
    }

    public class CreatePointLightCommand : CreateObjectCommand3D
    {
        public CreatePointLightCommand()
        {
            _DisplayName = "Create Point Light";
        }

        protected override Model3D CreateModel(Point3D groundPoint)
        {
            PointLight light = new PointLight(Colors.White, new Point3D(0, 0, 0));
            light.Transform = Placement(groundPoint, 50);
            return light;
        }
    }

    public class CreateSpotLightCommand : CreateObjectCommand3D
    {
        public CreateSpotLightCommand()
        {
            _DisplayName = "Create Spot Light";
        }

        /// <summary>
        /// The spot hangs 100 above the clicked point and shines down on it (its local +Z).
        /// </summary>
        protected override Model3D CreateModel(Point3D groundPoint)
        {
            SpotLight light = new SpotLight(Colors.White, new Point3D(0, 0, 0), new Vector3D(0, 0, 1), 45, 30);
            Vector3D target = new Vector3D(groundPoint.X, groundPoint.Y, groundPoint.Z);
            light.Transform = MathFunctions.BuildMatrixTransformCollectionFromOrthonormals(target + new Vector3D(0, 100, 0), target, new Vector3D(0, 0, -1));
            return light;
        }
    }
}
