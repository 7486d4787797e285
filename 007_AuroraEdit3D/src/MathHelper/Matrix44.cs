/*
 * Holds a 4×4 float matrix in a value-type struct and builds, combines and reads it as a 3D
 * transform. Rows 1 to 3 carry the right, up and forward axes and row 4 the position, so a row
 * vector is multiplied on the left. The builder methods overwrite the struct in place, and the
 * arithmetic operators return new instances. The named properties, the zero-based indexer and the
 * axis properties all read and write the same _Matrix44 field. Values cross to and from WPF
 * Vector3D and Quaternion, which use double, so every write from them narrows to float.
 * BuildRotationYPR and LookAt chain the simpler builders and cross products to assemble
 * orientations.
 */
using System;

using System.Windows.Media.Media3D;

namespace Aurora.Edit3D.MathHelper
{
    /// <summary>
    /// A reference type: assigning one Matrix44 variable to another shares the instance, so use the
    /// copy constructor or an operator to get an independent matrix.
    /// </summary>
    public class Matrix44
    {
        #region struct
        /// <summary>
        /// Sixteen floats in row-major order, named M{row}{column} counting from 1; the trailing
        /// comments give the zero-based row and column that the indexer uses for the same field.
        /// </summary>
        public struct Matrix44Struct
        {
            public float M11;   //  _00
            public float M12;   //  _01
            public float M13;   //  _02
            public float M14;   //  _03
            public float M21;   //  _10
            public float M22;   //  _11
            public float M23;   //  _12
            public float M24;   //  _13
            public float M31;   //  _20
            public float M32;   //  _21
            public float M33;   //  _22
            public float M34;   //  _23
            public float M41;   //  _30
            public float M42;   //  _31
            public float M43;   //  _32
            public float M44;   //  _33
        }

        /// <summary>
        /// Public, so callers can write it directly. Because it is a struct, assigning it from
        /// another matrix copies all sixteen values, which is how BuildRotationYPR hands back its
        /// result.
        /// </summary>
        public Matrix44Struct _Matrix44;
        #endregion

        #region Constructor
        /// <summary>
        /// Leaves every entry at zero, not the identity, so call BuildIdentity or a Build method
        /// before ApplyScale or ApplyTranslation if a usable transform is expected.
        /// </summary>
        public Matrix44() { }

        /// <summary>
        /// Copies each entry through the properties, so later changes to either matrix do not
        /// affect the other; a null argument throws NullReferenceException on the first read.
        /// </summary>
        public Matrix44(Matrix44 m)
        {
            M11 = m.M11;
            M12 = m.M12;
            M13 = m.M13;
            M14 = m.M14;
            M21 = m.M21;
            M22 = m.M22;
            M23 = m.M23;
            M24 = m.M24;
            M31 = m.M31;
            M32 = m.M32;
            M33 = m.M33;
            M34 = m.M34;
            M41 = m.M41;
            M42 = m.M42;
            M43 = m.M43;
            M44 = m.M44;
        }

        /// <summary>
        /// Arguments are taken row by row, with _rc naming row r and column c counted from 1.
        /// </summary>
        public Matrix44(float _11, float _12, float _13, float _14,
            float _21, float _22, float _23, float _24,
            float _31, float _32, float _33, float _34,
            float _41, float _42, float _43, float _44)
        {
            _Matrix44.M11 = _11;
            _Matrix44.M12 = _12;
            _Matrix44.M13 = _13;
            _Matrix44.M14 = _14;
            _Matrix44.M21 = _21;
            _Matrix44.M22 = _22;
            _Matrix44.M23 = _23;
            _Matrix44.M24 = _24;
            _Matrix44.M31 = _31;
            _Matrix44.M32 = _32;
            _Matrix44.M33 = _33;
            _Matrix44.M34 = _34;
            _Matrix44.M41 = _41;
            _Matrix44.M42 = _42;
            _Matrix44.M43 = _43;
            _Matrix44.M44 = _44;
        }
        #endregion

        #region Get Value
        /// <summary>
        /// Rows are counted from 1 here, unlike the zero-based indexer; any other value returns
        /// (0,0,0). The fourth column is dropped, so rowVector3D(4) gives the position (M41, M42,
        /// M43).
        /// </summary>
        public Vector3D rowVector3D(int row)
        {
            Vector3D rowVector = new Vector3D();

            if (row == 1)
            {
                rowVector.X = _Matrix44.M11;
                rowVector.Y = _Matrix44.M12;
                rowVector.Z = _Matrix44.M13;
            }
            else if (row == 2)
            {
                rowVector.X = _Matrix44.M21;
                rowVector.Y = _Matrix44.M22;
                rowVector.Z = _Matrix44.M23;
            }
            else if (row == 3)
            {
                rowVector.X = _Matrix44.M31;
                rowVector.Y = _Matrix44.M32;
                rowVector.Z = _Matrix44.M33;
            }
            else if (row == 4)
            {
                rowVector.X = _Matrix44.M41;
                rowVector.Y = _Matrix44.M42;
                rowVector.Z = _Matrix44.M43;
            }

            return rowVector;
        }


        /// <summary>
        /// Zero-based on both indices, so [0,3] is M14 and [3,0] is M41. The uint type rules out
        /// negative indices. BuildInverse walks the matrix through this indexer.
        /// </summary>
        public float this[uint row, uint column]
        {
            get
            {
                if (row == 0)
                {
                    if (column == 0)
                        return _Matrix44.M11;
                    if (column == 1)
                        return _Matrix44.M12;
                    if (column == 2)
                        return _Matrix44.M13;
                    if (column == 3)
                        return _Matrix44.M14;
                }
                else if (row == 1)
                {
                    if (column == 0)
                        return _Matrix44.M21;
                    if (column == 1)
                        return _Matrix44.M22;
                    if (column == 2)
                        return _Matrix44.M23;
                    if (column == 3)
                        return _Matrix44.M24;
                }
                else if (row == 2)
                {
                    if (column == 0)
                        return _Matrix44.M31;
                    if (column == 1)
                        return _Matrix44.M32;
                    if (column == 2)
                        return _Matrix44.M33;
                    if (column == 3)
                        return _Matrix44.M34;
                }
                else if (row == 3)
                {
                    if (column == 0)
                        return _Matrix44.M41;
                    if (column == 1)
                        return _Matrix44.M42;
                    if (column == 2)
                        return _Matrix44.M43;
                    if (column == 3)
                        return _Matrix44.M44;
                }
                // Reached only when row or column is above 3; -1 is returned instead of an
                // exception, so it cannot be told apart from a stored -1.
                return -1.0f;
            }
            // Out-of-range indices fall through every test and the assignment is silently ignored.
            set
            {
                if (row == 0)
                {
                    if (column == 0)
                        _Matrix44.M11 = value;
                    if (column == 1)
                        _Matrix44.M12 = value;
                    if (column == 2)
                        _Matrix44.M13 = value;
                    if (column == 3)
                        _Matrix44.M14 = value;
                }
                else if (row == 1)
                {
                    if (column == 0)
                        _Matrix44.M21 = value;
                    if (column == 1)
                        _Matrix44.M22 = value;
                    if (column == 2)
                        _Matrix44.M23 = value;
                    if (column == 3)
                        _Matrix44.M24 = value;
                }
                else if (row == 2)
                {
                    if (column == 0)
                        _Matrix44.M31 = value;
                    if (column == 1)
                        _Matrix44.M32 = value;
                    if (column == 2)
                        _Matrix44.M33 = value;
                    if (column == 3)
                        _Matrix44.M34 = value;
                }
                else if (row == 3)
                {
                    if (column == 0)
                        _Matrix44.M41 = value;
                    if (column == 1)
                        _Matrix44.M42 = value;
                    if (column == 2)
                        _Matrix44.M43 = value;
                    if (column == 3)
                        _Matrix44.M44 = value;
                }
            }
        }

        /// <summary>
        /// Each property forwards straight to the matching struct field, so writes through it and
        /// through _Matrix44 are interchangeable.
        /// </summary>
        public float M11 { get { return _Matrix44.M11; } set { _Matrix44.M11 = value; } }
        public float M12 { get { return _Matrix44.M12; } set { _Matrix44.M12 = value; } }
        public float M13 { get { return _Matrix44.M13; } set { _Matrix44.M13 = value; } }
        public float M14 { get { return _Matrix44.M14; } set { _Matrix44.M14 = value; } }
        public float M21 { get { return _Matrix44.M21; } set { _Matrix44.M21 = value; } }
        public float M22 { get { return _Matrix44.M22; } set { _Matrix44.M22 = value; } }
        public float M23 { get { return _Matrix44.M23; } set { _Matrix44.M23 = value; } }
        public float M24 { get { return _Matrix44.M24; } set { _Matrix44.M24 = value; } }
        public float M31 { get { return _Matrix44.M31; } set { _Matrix44.M31 = value; } }
        public float M32 { get { return _Matrix44.M32; } set { _Matrix44.M32 = value; } }
        public float M33 { get { return _Matrix44.M33; } set { _Matrix44.M33 = value; } }
        public float M34 { get { return _Matrix44.M34; } set { _Matrix44.M34 = value; } }
        public float M41 { get { return _Matrix44.M41; } set { _Matrix44.M41 = value; } }
        public float M42 { get { return _Matrix44.M42; } set { _Matrix44.M42 = value; } }
        public float M43 { get { return _Matrix44.M43; } set { _Matrix44.M43 = value; } }
        public float M44 { get { return _Matrix44.M44; } set { _Matrix44.M44 = value; } }

        /// <summary>
        /// Row 1. The setter narrows each double to float and leaves M14 untouched, as do the up,
        /// forward and position setters for their fourth column.
        /// </summary>
        public Vector3D rightVector
        {
            get { return new Vector3D(_Matrix44.M11, _Matrix44.M12, _Matrix44.M13); }
            set
            {
                _Matrix44.M11 = (float)value.X;
                _Matrix44.M12 = (float)value.Y;
                _Matrix44.M13 = (float)value.Z;
            }
        }

        public Vector3D upVector
        {
            get { return new Vector3D(_Matrix44.M21, _Matrix44.M22, _Matrix44.M23); }
            set
            {
                _Matrix44.M21 = (float)value.X;
                _Matrix44.M22 = (float)value.Y;
                _Matrix44.M23 = (float)value.Z;
            }
        }

        public Vector3D forwardVector
        {
            get { return new Vector3D(_Matrix44.M31, _Matrix44.M32, _Matrix44.M33); }
            set
            {
                _Matrix44.M31 = (float)value.X;
                _Matrix44.M32 = (float)value.Y;
                _Matrix44.M33 = (float)value.Z;
            }
        }

        /// <summary>
        /// Row 4, the translation; M44 is not touched by the setter.
        /// </summary>
        public Vector3D positionVector
        {
            get { return new Vector3D(_Matrix44.M41, _Matrix44.M42, _Matrix44.M43); }
            set
            {
                _Matrix44.M41 = (float)value.X;
                _Matrix44.M42 = (float)value.Y;
                _Matrix44.M43 = (float)value.Z;
            }
        }
        #endregion

        #region Operator
        /// <summary>
        /// Adds entry by entry into a new matrix, leaving both operands unchanged; the subtraction
        /// operator below follows the same pattern.
        /// </summary>
        public static Matrix44 operator +(Matrix44 matrixA, Matrix44 matrixB)
        {
            Matrix44 returnMatrix = new Matrix44();


            returnMatrix.M11 = matrixA.M11 + matrixB.M11;
            returnMatrix.M12 = matrixA.M12 + matrixB.M12;
            returnMatrix.M13 = matrixA.M13 + matrixB.M13;
            returnMatrix.M14 = matrixA.M14 + matrixB.M14;
            returnMatrix.M21 = matrixA.M21 + matrixB.M21;
            returnMatrix.M22 = matrixA.M22 + matrixB.M22;
            returnMatrix.M23 = matrixA.M23 + matrixB.M23;
            returnMatrix.M24 = matrixA.M24 + matrixB.M24;
            returnMatrix.M31 = matrixA.M31 + matrixB.M31;
            returnMatrix.M32 = matrixA.M32 + matrixB.M32;
            returnMatrix.M33 = matrixA.M33 + matrixB.M33;
            returnMatrix.M34 = matrixA.M34 + matrixB.M34;
            returnMatrix.M41 = matrixA.M41 + matrixB.M41;
            returnMatrix.M42 = matrixA.M42 + matrixB.M42;
            returnMatrix.M43 = matrixA.M43 + matrixB.M43;
            returnMatrix.M44 = matrixA.M44 + matrixB.M44;

            return returnMatrix;
        }

        public static Matrix44 operator -(Matrix44 matrixA, Matrix44 matrixB)
        {
            Matrix44 returnMatrix = new Matrix44();


            returnMatrix.M11 = matrixA.M11 - matrixB.M11;
            returnMatrix.M12 = matrixA.M12 - matrixB.M12;
            returnMatrix.M13 = matrixA.M13 - matrixB.M13;
            returnMatrix.M14 = matrixA.M14 - matrixB.M14;
            returnMatrix.M21 = matrixA.M21 - matrixB.M21;
            returnMatrix.M22 = matrixA.M22 - matrixB.M22;
            returnMatrix.M23 = matrixA.M23 - matrixB.M23;
            returnMatrix.M24 = matrixA.M24 - matrixB.M24;
            returnMatrix.M31 = matrixA.M31 - matrixB.M31;
            returnMatrix.M32 = matrixA.M32 - matrixB.M32;
            returnMatrix.M33 = matrixA.M33 - matrixB.M33;
            returnMatrix.M34 = matrixA.M34 - matrixB.M34;
            returnMatrix.M41 = matrixA.M41 - matrixB.M41;
            returnMatrix.M42 = matrixA.M42 - matrixB.M42;
            returnMatrix.M43 = matrixA.M43 - matrixB.M43;
            returnMatrix.M44 = matrixA.M44 - matrixB.M44;

            return returnMatrix;
        }

        //  Matrix44 x Matrix44
        public static Matrix44 operator *(Matrix44 matrixA, Matrix44 matrixB)
        {
            // Entry (r,c) is row r of matrixA dotted with column c of matrixB. For a row vector v,
            // v*(A*B) equals (v*A)*B, so A is applied first and operand order matters. A compound
            // *= rebinds the variable to this new instance.
            Matrix44 returnMatrix = new Matrix44();

            returnMatrix.M11 = matrixA.M11 * matrixB.M11 + matrixA.M12 * matrixB.M21
                + matrixA.M13 * matrixB.M31 + matrixA.M14 * matrixB.M41;
            returnMatrix.M12 = matrixA.M11 * matrixB.M12 + matrixA.M12 * matrixB.M22
                + matrixA.M13 * matrixB.M32 + matrixA.M14 * matrixB.M42;
            returnMatrix.M13 = matrixA.M11 * matrixB.M13 + matrixA.M12 * matrixB.M23
                + matrixA.M13 * matrixB.M33 + matrixA.M14 * matrixB.M43;
            returnMatrix.M14 = matrixA.M11 * matrixB.M14 + matrixA.M12 * matrixB.M24
                + matrixA.M13 * matrixB.M34 + matrixA.M14 * matrixB.M44;
            returnMatrix.M21 = matrixA.M21 * matrixB.M11 + matrixA.M22 * matrixB.M21
                + matrixA.M23 * matrixB.M31 + matrixA.M24 * matrixB.M41;
            returnMatrix.M22 = matrixA.M21 * matrixB.M12 + matrixA.M22 * matrixB.M22
                + matrixA.M23 * matrixB.M32 + matrixA.M24 * matrixB.M42;
            returnMatrix.M23 = matrixA.M21 * matrixB.M13 + matrixA.M22 * matrixB.M23
                + matrixA.M23 * matrixB.M33 + matrixA.M24 * matrixB.M43;
            returnMatrix.M24 = matrixA.M21 * matrixB.M14 + matrixA.M22 * matrixB.M24
                + matrixA.M23 * matrixB.M34 + matrixA.M24 * matrixB.M44;
            returnMatrix.M31 = matrixA.M31 * matrixB.M11 + matrixA.M32 * matrixB.M21
                + matrixA.M33 * matrixB.M31 + matrixA.M34 * matrixB.M41;
            returnMatrix.M32 = matrixA.M31 * matrixB.M12 + matrixA.M32 * matrixB.M22
                + matrixA.M33 * matrixB.M32 + matrixA.M34 * matrixB.M42;
            returnMatrix.M33 = matrixA.M31 * matrixB.M13 + matrixA.M32 * matrixB.M23
                + matrixA.M33 * matrixB.M33 + matrixA.M34 * matrixB.M43;
            returnMatrix.M34 = matrixA.M31 * matrixB.M14 + matrixA.M32 * matrixB.M24
                + matrixA.M33 * matrixB.M34 + matrixA.M34 * matrixB.M44;
            returnMatrix.M41 = matrixA.M41 * matrixB.M11 + matrixA.M42 * matrixB.M21
                + matrixA.M43 * matrixB.M31 + matrixA.M44 * matrixB.M41;
            returnMatrix.M42 = matrixA.M41 * matrixB.M12 + matrixA.M42 * matrixB.M22
                + matrixA.M43 * matrixB.M32 + matrixA.M44 * matrixB.M42;
            returnMatrix.M43 = matrixA.M41 * matrixB.M13 + matrixA.M42 * matrixB.M23
                + matrixA.M43 * matrixB.M33 + matrixA.M44 * matrixB.M43;
            returnMatrix.M44 = matrixA.M41 * matrixB.M14 + matrixA.M42 * matrixB.M24
                + matrixA.M43 * matrixB.M34 + matrixA.M44 * matrixB.M44;

            return returnMatrix;
        }


        //  Matrix44 x Matrix33
        public static Matrix44 operator *(Matrix44 matrixA, Matrix33 matrixB)
        {
            // Multiplies only the first three columns of every row by the 3×3, including row 4, so
            // the translation is transformed as well. Column 4 (M14, M24, M34, M44) is copied
            // unchanged. With an identity matrixB the result equals matrixA.
            Matrix44 returnMatrix = new Matrix44();

            returnMatrix.M11 = matrixA.M11 * matrixB.M11 + matrixA.M12 * matrixB.M21 + matrixA.M13 * matrixB.M31;
            returnMatrix.M12 = matrixA.M11 * matrixB.M12 + matrixA.M12 * matrixB.M22 + matrixA.M13 * matrixB.M32;
            returnMatrix.M13 = matrixA.M11 * matrixB.M13 + matrixA.M12 * matrixB.M23 + matrixA.M13 * matrixB.M33;
            returnMatrix.M14 = matrixA.M14 * 1.0f;
            returnMatrix.M21 = matrixA.M21 * matrixB.M11 + matrixA.M22 * matrixB.M21 + matrixA.M23 * matrixB.M31;
            returnMatrix.M22 = matrixA.M21 * matrixB.M12 + matrixA.M22 * matrixB.M22 + matrixA.M23 * matrixB.M32;
            returnMatrix.M23 = matrixA.M21 * matrixB.M13 + matrixA.M22 * matrixB.M23 + matrixA.M23 * matrixB.M33;
            returnMatrix.M24 = matrixA.M24 * 1.0f;
            returnMatrix.M31 = matrixA.M31 * matrixB.M11 + matrixA.M32 * matrixB.M21 + matrixA.M33 * matrixB.M31;
            returnMatrix.M32 = matrixA.M31 * matrixB.M12 + matrixA.M32 * matrixB.M22 + matrixA.M33 * matrixB.M32;
            returnMatrix.M33 = matrixA.M31 * matrixB.M13 + matrixA.M32 * matrixB.M23 + matrixA.M33 * matrixB.M33;
            returnMatrix.M34 = matrixA.M34 * 1.0f;
            returnMatrix.M41 = matrixA.M41 * matrixB.M11 + matrixA.M42 * matrixB.M21 + matrixA.M43 * matrixB.M31;
            returnMatrix.M42 = matrixA.M41 * matrixB.M12 + matrixA.M42 * matrixB.M22 + matrixA.M43 * matrixB.M32;
            returnMatrix.M43 = matrixA.M41 * matrixB.M13 + matrixA.M42 * matrixB.M23 + matrixA.M43 * matrixB.M33;
            returnMatrix.M44 = matrixA.M44 * 1.0f;

            return returnMatrix;
        }

        /// <summary>
        /// Every entry is scaled, including M44 and the translation row, unlike ApplyScale.
        /// </summary>
        public static Matrix44 operator *(Matrix44 matrixA, float k)
        {
            Matrix44 returnMatrix = new Matrix44();

            returnMatrix.M11 = matrixA.M11 * k;
            returnMatrix.M12 = matrixA.M12 * k;
            returnMatrix.M13 = matrixA.M13 * k;
            returnMatrix.M14 = matrixA.M14 * k;
            returnMatrix.M21 = matrixA.M21 * k;
            returnMatrix.M22 = matrixA.M22 * k;
            returnMatrix.M23 = matrixA.M23 * k;
            returnMatrix.M24 = matrixA.M24 * k;
            returnMatrix.M31 = matrixA.M31 * k;
            returnMatrix.M32 = matrixA.M32 * k;
            returnMatrix.M33 = matrixA.M33 * k;
            returnMatrix.M34 = matrixA.M34 * k;
            returnMatrix.M41 = matrixA.M41 * k;
            returnMatrix.M42 = matrixA.M42 * k;
            returnMatrix.M43 = matrixA.M43 * k;
            returnMatrix.M44 = matrixA.M44 * k;

            return returnMatrix;
        }

        /// <summary>
        /// Float division by zero does not throw: k = 0 yields infinities, or NaN for zero entries.
        /// </summary>
        public static Matrix44 operator /(Matrix44 matrixA, float k)
        {
            Matrix44 returnMatrix = new Matrix44();

            returnMatrix.M11 = matrixA.M11 / k;
            returnMatrix.M12 = matrixA.M12 / k;
            returnMatrix.M13 = matrixA.M13 / k;
            returnMatrix.M14 = matrixA.M14 / k;
            returnMatrix.M21 = matrixA.M21 / k;
            returnMatrix.M22 = matrixA.M22 / k;
            returnMatrix.M23 = matrixA.M23 / k;
            returnMatrix.M24 = matrixA.M24 / k;
            returnMatrix.M31 = matrixA.M31 / k;
            returnMatrix.M32 = matrixA.M32 / k;
            returnMatrix.M33 = matrixA.M33 / k;
            returnMatrix.M34 = matrixA.M34 / k;
            returnMatrix.M41 = matrixA.M41 / k;
            returnMatrix.M42 = matrixA.M42 / k;
            returnMatrix.M43 = matrixA.M43 / k;
            returnMatrix.M44 = matrixA.M44 / k;

            return returnMatrix;
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Overwrites all sixteen entries, discarding any previous rotation, scale or translation.
        /// </summary>
        public void BuildIdentity()
        {
            _Matrix44.M11 = 1.0f; _Matrix44.M12 = 0.0f; _Matrix44.M13 = 0.0f; _Matrix44.M14 = 0.0f;
            _Matrix44.M21 = 0.0f; _Matrix44.M22 = 1.0f; _Matrix44.M23 = 0.0f; _Matrix44.M24 = 0.0f;
            _Matrix44.M31 = 0.0f; _Matrix44.M32 = 0.0f; _Matrix44.M33 = 1.0f; _Matrix44.M34 = 0.0f;
            _Matrix44.M41 = 0.0f; _Matrix44.M42 = 0.0f; _Matrix44.M43 = 0.0f; _Matrix44.M44 = 1.0f;
        }

        /// <summary>
        /// Identity followed by a row scale leaves a diagonal matrix; for example, BuildScale(2, 3,
        /// 4) gives diag(2, 3, 4, 1).
        /// </summary>
        public void BuildScale(float x, float y, float z)
        {
            BuildIdentity();
            ApplyScale(x, y, z);
        }

        /// <summary>
        /// Overwrites the whole matrix, so any translation is lost. With an angle of π/2, row 2
        /// becomes (0, 0, 1) and row 3 becomes (0, -1, 0), while row 1 stays (1, 0, 0).
        /// </summary>
        public void BuildRotationX(float radiansClockwise)
        {
            float cos = MathFunctions.Cos(radiansClockwise);
            float sin = MathFunctions.Sin(radiansClockwise);

            _Matrix44.M11 = 1.0f; _Matrix44.M12 = 0.0f; _Matrix44.M13 = 0.0f; _Matrix44.M14 = 0.0f;
            _Matrix44.M21 = 0.0f; _Matrix44.M22 = cos; _Matrix44.M23 = sin; _Matrix44.M24 = 0.0f;
            _Matrix44.M31 = 0.0f; _Matrix44.M32 = -sin; _Matrix44.M33 = cos; _Matrix44.M34 = 0.0f;
            _Matrix44.M41 = 0.0f; _Matrix44.M42 = 0.0f; _Matrix44.M43 = 0.0f; _Matrix44.M44 = 1.0f;
        }

        /// <summary>
        /// Row 1 becomes (cos, 0, -sin) and row 3 becomes (sin, 0, cos), with the up row left at
        /// (0, 1, 0); the whole matrix is overwritten, including row 4.
        /// </summary>
        public void BuildRotationY(float radiansClockwise)
        {
            float cos = MathFunctions.Cos(radiansClockwise);
            float sin = MathFunctions.Sin(radiansClockwise);

            _Matrix44.M11 = cos; _Matrix44.M12 = 0.0f; _Matrix44.M13 = -sin; _Matrix44.M14 = 0.0f;
            _Matrix44.M21 = 0.0f; _Matrix44.M22 = 1.0f; _Matrix44.M23 = 0.0f; _Matrix44.M24 = 0.0f;
            _Matrix44.M31 = sin; _Matrix44.M32 = 0.0f; _Matrix44.M33 = cos; _Matrix44.M34 = 0.0f;
            _Matrix44.M41 = 0.0f; _Matrix44.M42 = 0.0f; _Matrix44.M43 = 0.0f; _Matrix44.M44 = 1.0f;
        }

        /// <summary>
        /// Only the first two rows turn. At π/2 the right row becomes (0, 1, 0) and the up row (-1,
        /// 0, 0).
        /// </summary>
        public void BuildRotationZ(float radiansClockwise)
        {
            float cos = MathFunctions.Cos(radiansClockwise);
            float sin = MathFunctions.Sin(radiansClockwise);

            _Matrix44.M11 = cos; _Matrix44.M12 = sin; _Matrix44.M13 = 0.0f; _Matrix44.M14 = 0.0f;
            _Matrix44.M21 = -sin; _Matrix44.M22 = cos; _Matrix44.M23 = 0.0f; _Matrix44.M24 = 0.0f;
            _Matrix44.M31 = 0.0f; _Matrix44.M32 = 0.0f; _Matrix44.M33 = 1.0f; _Matrix44.M34 = 0.0f;
            _Matrix44.M41 = 0.0f; _Matrix44.M42 = 0.0f; _Matrix44.M43 = 0.0f; _Matrix44.M44 = 1.0f;
        }

        /// <summary>
        /// Builds the axis-angle rotation from cos, sin and (1 - cos) products. The axis components
        /// are used exactly as passed, and the result is a pure rotation only for a unit-length
        /// axis. With axis (0, 0, 1), every x and y term vanishes and the rows match
        /// BuildRotationZ. Row 4 is reset to (0, 0, 0, 1).
        /// </summary>
        public void BuildRotationAxis(Vector3D axis, float radiansClockwise)
        {
            Vector3D normalAxis = axis;
            float cos = MathFunctions.Cos(radiansClockwise);
            float sin = MathFunctions.Sin(radiansClockwise);
            float cosOneMinus = 1.0f - cos;

            float x = (float)normalAxis.X;
            float y = (float)normalAxis.Y;
            float z = (float)normalAxis.Z;

            float xx = x * x;
            float yy = y * y;
            float zz = z * z;

            float xyOneMinusCos = x * y * cosOneMinus;
            float xzOneMinusCos = x * z * cosOneMinus;
            float yzOneMinusCos = y * z * cosOneMinus;

            float xSin = x * sin;
            float ySin = y * sin;
            float zSin = z * sin;

            _Matrix44.M11 = xx * cosOneMinus + cos; _Matrix44.M12 = xyOneMinusCos + zSin; _Matrix44.M13 = xzOneMinusCos - ySin; _Matrix44.M14 = 0.0f;
            _Matrix44.M21 = xyOneMinusCos - zSin; _Matrix44.M22 = yy * cosOneMinus + cos; _Matrix44.M23 = yzOneMinusCos + xSin; _Matrix44.M24 = 0.0f;
            _Matrix44.M31 = xzOneMinusCos + ySin; _Matrix44.M32 = yzOneMinusCos - xSin; _Matrix44.M33 = zz * cosOneMinus + cos; _Matrix44.M34 = 0.0f;
            _Matrix44.M41 = 0.0f; _Matrix44.M42 = 0.0f; _Matrix44.M43 = 0.0f; _Matrix44.M44 = 1.0f;
        }

        /// <summary>
        /// The first rotation is built about Y from the yaw argument. Pitch then turns about that
        /// matrix's right row, and roll about its forward row after the pitch has been applied.
        /// Changing this order changes which axis each angle turns about.
        /// </summary>
        public void BuildRotationYPR(float yaw, float pitch, float roll)
        {
            Matrix44 yawMat = new Matrix44();
            // Reused for both pitch and roll; each BuildRotationAxis call overwrites all sixteen
            // entries, so nothing carries over between them.
            Matrix44 transform = new Matrix44();

            yawMat.BuildRotationY(yaw);
            transform.BuildRotationAxis(yawMat.rightVector, pitch);
            // Right-multiplies, so the pitch is applied after the yaw. The forward row read on the
            // next line already includes the pitch.
            yawMat *= transform;
            transform.BuildRotationAxis(yawMat.forwardVector, roll);
            yawMat *= transform;

            // Copies the struct by value into this matrix; the temporary matrices are not
            // referenced afterwards.
            _Matrix44 = yawMat._Matrix44;
        }

        /// <summary>
        /// Sets only the first three entries of rows 1 to 3; row 4 and column 4 keep their previous
        /// values. forward is stored as given, and right is normalized. up = right × forward then
        /// has the same length as forward, because right is unit length and perpendicular to it.
        /// </summary>
        public void Basis(Vector3D forward, Vector3D up)
        {
            forwardVector = forward;
            // Reads forward back through the property, so right is derived from the float-narrowed
            // stored values rather than the double argument.
            Vector3D right = Vector3D.CrossProduct(forwardVector, up);
            right.Normalize();
            rightVector = right;
            upVector = Vector3D.CrossProduct(rightVector, forwardVector);
        }

        /// <summary>
        /// Places the eye in row 4 and builds an orthogonal frame facing target. For eye (0,0,0),
        /// target (0,0,1) and up (0,1,0), forward is (0,0,1), right is (-1,0,0), and up comes out
        /// (0,1,0). The final negation then stores right as (1,0,0).
        /// </summary>
        public void LookAt(Vector3D eye, Vector3D target, Vector3D up)
        {
            // Needed because the later steps set only the x, y and z of each row; this leaves
            // column 4 as (0, 0, 0, 1).
            BuildIdentity();

            positionVector = eye;
            Vector3D forward = new Vector3D();
            forward = target;
            // forward becomes target minus eye before normalizing, so only the direction from eye
            // to target is kept.
            forward -= eye;
            forward.Normalize();
            forwardVector = forward;

            Vector3D right = new Vector3D();
            right = Vector3D.CrossProduct(forwardVector, up);
            right.Normalize();
            rightVector = right;

            // Computed before right is negated; reversing these two steps would flip the up row.
            upVector = Vector3D.CrossProduct(rightVector, forwardVector);
            // The getter returns a copy, so the compound assignment reads the row, scales the copy
            // and writes it back through the setter.
            rightVector *= -1.0f;
        }

        /// <summary>
        /// Copies the 3×3 into the upper-left block and sets column 4 and row 4 to those of the
        /// identity, giving zero translation.
        /// </summary>
        public void BuildFrom33(Matrix33 matrix33)
        {
            _Matrix44.M11 = matrix33.M11; _Matrix44.M12 = matrix33.M12; _Matrix44.M13 = matrix33.M13; _Matrix44.M14 = 0.0f;
            _Matrix44.M21 = matrix33.M21; _Matrix44.M22 = matrix33.M22; _Matrix44.M23 = matrix33.M23; _Matrix44.M24 = 0.0f;
            _Matrix44.M31 = matrix33.M31; _Matrix44.M32 = matrix33.M32; _Matrix44.M33 = matrix33.M33; _Matrix44.M34 = 0.0f;
            _Matrix44.M41 = 0.0f; _Matrix44.M42 = 0.0f; _Matrix44.M43 = 0.0f; _Matrix44.M44 = 1.0f;
        }

        /// <summary>
        /// Same as the single-argument overload, but vector3 becomes the translation row, narrowed
        /// to float.
        /// </summary>
        public void BuildFrom33(Matrix33 matrix33, Vector3D vector3)
        {
            _Matrix44.M11 = matrix33.M11; _Matrix44.M12 = matrix33.M12; _Matrix44.M13 = matrix33.M13; _Matrix44.M14 = 0.0f;
            _Matrix44.M21 = matrix33.M21; _Matrix44.M22 = matrix33.M22; _Matrix44.M23 = matrix33.M23; _Matrix44.M24 = 0.0f;
            _Matrix44.M31 = matrix33.M31; _Matrix44.M32 = matrix33.M32; _Matrix44.M33 = matrix33.M33; _Matrix44.M34 = 0.0f;
            _Matrix44.M41 = (float)vector3.X; _Matrix44.M42 = (float)vector3.Y; _Matrix44.M43 = (float)vector3.Z; _Matrix44.M44 = 1.0f;
        }

        /// <summary>
        /// Multiplies each of the first three rows, including its fourth-column entry, which is the
        /// same as left-multiplying by diag(sx, sy, sz, 1). Row 4 is untouched, so the translation
        /// is not scaled.
        /// </summary>
        public void ApplyScale(float sx, float sy, float sz)
        {
            _Matrix44.M11 *= sx;
            _Matrix44.M12 *= sx;
            _Matrix44.M13 *= sx;
            _Matrix44.M14 *= sx;
            _Matrix44.M21 *= sy;
            _Matrix44.M22 *= sy;
            _Matrix44.M23 *= sy;
            _Matrix44.M24 *= sy;
            _Matrix44.M31 *= sz;
            _Matrix44.M32 *= sz;
            _Matrix44.M33 *= sz;
            _Matrix44.M34 *= sz;
        }

        public void ApplyScale(Vector3D scale)
        {
            this.ApplyScale((float)(scale.X), (float)(scale.Y), (float)(scale.Z));
        }

        /// <summary>
        /// Adds to the translation row only. After BuildIdentity, ApplyTranslation(1, 2, 3) gives
        /// position (1, 2, 3) with the rotation rows unchanged.
        /// </summary>
        public void ApplyTranslation(float dx, float dy, float dz)
        {
            _Matrix44.M41 += dx;
            _Matrix44.M42 += dy;
            _Matrix44.M43 += dz;
        }

        public void ApplyTranslation(Vector3D translate)
        {
            this.ApplyTranslation((float)(translate.X), (float)(translate.Y), (float)(translate.Z));
        }

        /// <summary>
        /// Overwrites the whole matrix with the rotation of the normalized quaternion and zero
        /// translation. The identity quaternion (0,0,0,1) gives the identity. (0, 0, sin 45°, cos
        /// 45°) gives zz2 = 1 and wz2 = 1, so row 1 is (0, 1, 0), matching BuildRotationZ(π/2).
        /// </summary>
        public void BuildFromQuaternion(Quaternion quat)
        {
            Quaternion normalQuat = quat;
            // Quaternion is a struct, so only this local copy is normalized; the caller's value is
            // unchanged.
            normalQuat.Normalize();
            quat = normalQuat;
            float x2 = (float)quat.X + (float)quat.X;
            float y2 = (float)quat.Y + (float)quat.Y;
            float z2 = (float)quat.Z + (float)quat.Z;
            float xx2 = (float)quat.X * x2;
            float xy2 = (float)quat.X * y2;
            float xz2 = (float)quat.X * z2;
            float yy2 = (float)quat.Y * y2;
            float yz2 = (float)quat.Y * z2;
            float zz2 = (float)quat.Z * z2;
            float wx2 = (float)quat.W * x2;
            float wy2 = (float)quat.W * y2;
            float wz2 = (float)quat.W * z2;

            // Filled one column at a time. Off-diagonal pairs differ only in the sign of the w
            // term: M21 = xy2 - wz2 while M12 = xy2 + wz2.
            _Matrix44.M11 = 1.0f - (yy2 + zz2);
            _Matrix44.M21 = xy2 - wz2;
            _Matrix44.M31 = xz2 + wy2;
            _Matrix44.M41 = 0.0f;

            _Matrix44.M12 = xy2 + wz2;
            _Matrix44.M22 = 1.0f - (xx2 + zz2);
            _Matrix44.M32 = yz2 - wx2;
            _Matrix44.M42 = 0.0f;

            _Matrix44.M13 = xz2 - wy2;
            _Matrix44.M23 = yz2 + wx2;
            _Matrix44.M33 = 1.0f - (xx2 + yy2);
            _Matrix44.M43 = 0.0f;

            _Matrix44.M14 = 0.0f;
            _Matrix44.M24 = 0.0f;
            _Matrix44.M34 = 0.0f;
            _Matrix44.M44 = 1.0f;
        }

        /// <summary>
        /// Full transpose of the argument: row r of the argument becomes column r of this matrix.
        /// </summary>
        public void BuildTranspose(Matrix44 matrix)
        {
            _Matrix44.M11 = matrix.M11; _Matrix44.M12 = matrix.M21; _Matrix44.M13 = matrix.M31; _Matrix44.M14 = matrix.M41;
            _Matrix44.M21 = matrix.M12; _Matrix44.M22 = matrix.M22; _Matrix44.M23 = matrix.M32; _Matrix44.M24 = matrix.M42;
            _Matrix44.M31 = matrix.M13; _Matrix44.M32 = matrix.M23; _Matrix44.M33 = matrix.M33; _Matrix44.M34 = matrix.M43;
            _Matrix44.M41 = matrix.M14; _Matrix44.M42 = matrix.M24; _Matrix44.M43 = matrix.M34; _Matrix44.M44 = matrix.M44;
        }

        /// <summary>
        /// Transposes only the upper-left 3×3 block; column 4 and row 4 are copied as they are, so
        /// the translation stays in row 4.
        /// </summary>
        public void BuildTranspose3(Matrix44 matrix)
        {
            _Matrix44.M11 = matrix.M11; _Matrix44.M12 = matrix.M21; _Matrix44.M13 = matrix.M31; _Matrix44.M14 = matrix.M14;
            _Matrix44.M21 = matrix.M12; _Matrix44.M22 = matrix.M22; _Matrix44.M23 = matrix.M32; _Matrix44.M24 = matrix.M24;
            _Matrix44.M31 = matrix.M13; _Matrix44.M32 = matrix.M23; _Matrix44.M33 = matrix.M33; _Matrix44.M34 = matrix.M34;
            _Matrix44.M41 = matrix.M41; _Matrix44.M42 = matrix.M42; _Matrix44.M43 = matrix.M43; _Matrix44.M44 = matrix.M44;
        }

        /// <summary>
        /// Tests only the four diagonal entries for exact zero. Off-diagonal values and the
        /// determinant play no part in the result.
        /// </summary>
        public bool HasInverse()
        {
            return (M11 == 0.0f || M22 == 0.0f || M33 == 0.0f || M44 == 0.0f) ? false : true;
        }

        /// <summary>
        /// Gauss-Jordan elimination on a copy of src, mirroring each row operation onto this
        /// matrix, which starts as the identity. No rows are swapped. For diag(2, 4, 1, 1), each
        /// pivot pass only divides its own row, giving diag(0.5, 0.25, 1, 1).
        /// </summary>
        public void BuildInverse(Matrix44 src)
        {
            uint i, j, k;
            // Copying first means src may be this matrix itself: BuildIdentity below overwrites
            // this, but the elimination reads only the copy.
            Matrix44 tempMat = new Matrix44(src);
            // An alias, not a copy, so every write through dstMat lands in this matrix.
            Matrix44 dstMat = this;
            float temp;

            dstMat.BuildIdentity();

            for (i = 0; i < 4; ++i)
            {
                temp = tempMat[i, i];
                // A zero pivot is replaced by the smallest positive float so the division does not
                // produce an infinity from zero.
                if (temp == 0.0f) temp = float.Epsilon;

                for (j = 0; j < 4; ++j)
                {
                    // Columns at or left of the pivot in tempMat are never read in later passes,
                    // so only columns right of i are normalized. dstMat needs every column.
                    if (j > i) tempMat[i, j] /= temp;
                    dstMat[i, j] /= temp;
                }

                for (k = 0; k < 4; ++k)
                {
                    if (k != i)
                    {
                        // Saves the factor before the row update, since it is the value being
                        // eliminated.
                        temp = tempMat[k, i];
                        for (j = 0; j < 4; ++j)
                        {
                            if (j > i)
                                tempMat[k, j] -= tempMat[i, j] * temp;
                            dstMat[k, j] -= dstMat[i, j] * temp;
                        }
                    }
                }
            }
        } 
        #endregion
    }
}
