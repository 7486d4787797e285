using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Aurora.Edit3D.Commands
{
    /// <summary>
    /// Fills a MeshGeometry3D with positions, normals, texture coordinates and triangle indices for
    /// the primitives of the toolbox (box, sphere, cylinder, torus). Every method replaces what the
    /// mesh held before.
    /// </summary>
    public class PrimitiveFactory
    {
        private Point3DCollection _Positions;
        private Vector3DCollection _Normals;
        private PointCollection _TextureCoordinates;
        private Int32Collection _Indices;

        public PrimitiveFactory()
        {
        }

        /// <summary>
        /// An axis-aligned box from corner to corner + (width, height, depth); each face has its
        /// own four vertices so its edges stay sharp.
        /// </summary>
        public void CreateBox(ref MeshGeometry3D mesh, Point3D corner, double width, double height, double depth)
        {
            Begin();
            Vector3D x = new Vector3D(width, 0, 0);
            Vector3D y = new Vector3D(0, height, 0);
            Vector3D z = new Vector3D(0, 0, depth);

            AddQuad(corner + z, x, y, new Vector3D(0, 0, 1));               // front
            AddQuad(corner + x, -x, y, new Vector3D(0, 0, -1));             // back (seen from behind)
            AddQuad(corner, z, y, new Vector3D(-1, 0, 0));                  // left
            AddQuad(corner + x + z, -z, y, new Vector3D(1, 0, 0));          // right
            AddQuad(corner + y + z, x, -z, new Vector3D(0, 1, 0));          // top
            AddQuad(corner, x, z, new Vector3D(0, -1, 0));                  // bottom
            End(mesh);
        }

        /// <summary>
        /// A UV sphere: tessellation is the number of bands per quarter circle (4 gives 16 slices
        /// and 8 stacks); the texture wraps textureRepeat times around and from pole to pole.
        /// </summary>
        public void CreateSphere(ref MeshGeometry3D mesh, Point3D center, double radius, int tessellation, double textureRepeat)
        {
            Begin();
            int slices = Math.Max(1, tessellation) * 4;
            int stacks = Math.Max(1, tessellation) * 2;

            for (int stack = 0; stack <= stacks; stack++)
            {
                double theta = Math.PI * stack / stacks;
                for (int slice = 0; slice <= slices; slice++)
                {
                    double phi = 2 * Math.PI * slice / slices;
                    Vector3D normal = new Vector3D(Math.Sin(theta) * Math.Sin(phi), Math.Cos(theta), Math.Sin(theta) * Math.Cos(phi));
                    AddVertex(center + normal * radius, normal,
                              new Point(textureRepeat * slice / slices, textureRepeat * stack / stacks));
                }
            }
            AddGrid(0, stacks, slices);
            End(mesh);
        }

        /// <summary>
        /// A closed cylinder standing on baseCenter along +Y, with segments sides.
        /// </summary>
        public void CreateCylinder(ref MeshGeometry3D mesh, Point3D baseCenter, double radius, double height, int segments)
        {
            Begin();
            segments = Math.Max(3, segments);
            Vector3D up = new Vector3D(0, height, 0);

            // Side: two rings of vertices with outward normals.
            for (int ring = 0; ring <= 1; ring++)
            {
                for (int i = 0; i <= segments; i++)
                {
                    Vector3D normal = Around(2 * Math.PI * i / segments);
                    AddVertex(baseCenter + up * (1 - ring) + normal * radius, normal, new Point((double)i / segments, ring));
                }
            }
            AddGrid(0, 1, segments);

            // Caps: a fan around the centre of each end.
            AddCap(baseCenter + up, radius, segments, new Vector3D(0, 1, 0));
            AddCap(baseCenter, radius, segments, new Vector3D(0, -1, 0));
            End(mesh);
        }

        /// <summary>
        /// A ring lying in the XZ plane around center (about the Y axis): radius to the middle of
        /// the tube, tubeRadius of the tube itself.
        /// </summary>
        public void CreateTorus(ref MeshGeometry3D mesh, Point3D center, double radius, double tubeRadius, int segments, int tubeSegments)
        {
            Begin();
            segments = Math.Max(3, segments);
            tubeSegments = Math.Max(3, tubeSegments);

            for (int tube = 0; tube <= tubeSegments; tube++)
            {
                double alpha = 2 * Math.PI * tube / tubeSegments;
                for (int i = 0; i <= segments; i++)
                {
                    Vector3D outward = Around(2 * Math.PI * i / segments);
                    Vector3D normal = outward * Math.Cos(alpha) - new Vector3D(0, Math.Sin(alpha), 0);
                    AddVertex(center + outward * radius + normal * tubeRadius, normal,
                              new Point((double)i / segments, (double)tube / tubeSegments));
                }
            }
            AddGrid(0, tubeSegments, segments);
            End(mesh);
        }

        #region Helpers

        private void Begin()
        {
            _Positions = new Point3DCollection();
            _Normals = new Vector3DCollection();
            _TextureCoordinates = new PointCollection();
            _Indices = new Int32Collection();
        }

        private void End(MeshGeometry3D mesh)
        {
            mesh.Positions = _Positions;
            mesh.Normals = _Normals;
            mesh.TextureCoordinates = _TextureCoordinates;
            mesh.TriangleIndices = _Indices;
        }

        /// <summary>A unit vector in the XZ plane; angle 0 is +Z.</summary>
        private static Vector3D Around(double angle)
        {
            return new Vector3D(Math.Sin(angle), 0, Math.Cos(angle));
        }

        private void AddVertex(Point3D position, Vector3D normal, Point textureCoordinate)
        {
            _Positions.Add(position);
            _Normals.Add(normal);
            _TextureCoordinates.Add(textureCoordinate);
        }

        private void AddTriangle(int a, int b, int c)
        {
            _Indices.Add(a);
            _Indices.Add(b);
            _Indices.Add(c);
        }

        /// <summary>
        /// Four vertices origin, origin + u, origin + u + v, origin + v, wound counter-clockwise
        /// as seen from the side normal points to.
        /// </summary>
        private void AddQuad(Point3D origin, Vector3D u, Vector3D v, Vector3D normal)
        {
            int first = _Positions.Count;
            AddVertex(origin, normal, new Point(0, 1));
            AddVertex(origin + u, normal, new Point(1, 1));
            AddVertex(origin + u + v, normal, new Point(1, 0));
            AddVertex(origin + v, normal, new Point(0, 0));
            AddTriangle(first, first + 1, first + 2);
            AddTriangle(first, first + 2, first + 3);
        }

        /// <summary>
        /// Triangulates rows 0..rows of (columns + 1) vertices each, starting at vertex first.
        /// </summary>
        private void AddGrid(int first, int rows, int columns)
        {
            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < columns; column++)
                {
                    int a = first + row * (columns + 1) + column;
                    int b = a + columns + 1;
                    AddTriangle(a, b, a + 1);
                    AddTriangle(a + 1, b, b + 1);
                }
            }
        }

        private void AddCap(Point3D center, double radius, int segments, Vector3D normal)
        {
            int first = _Positions.Count;
            AddVertex(center, normal, new Point(0.5, 0.5));
            for (int i = 0; i <= segments; i++)
            {
                Vector3D outward = Around(2 * Math.PI * i / segments);
                AddVertex(center + outward * radius, normal, new Point(0.5 + outward.X / 2, 0.5 - outward.Z / 2));
            }
            for (int i = 1; i <= segments; i++)
            {
                // The top cap faces up, the bottom one down, so their windings are opposite.
                if (normal.Y > 0)
                    AddTriangle(first, first + i, first + i + 1);
                else
                    AddTriangle(first, first + i + 1, first + i);
            }
        }

        #endregion
    }
}
