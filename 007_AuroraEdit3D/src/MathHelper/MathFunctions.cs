/*
 * Static, stateless helpers for the editor's 3D math: a WPF MatrixTransform3D built from a
 * Matrix44 look-at result, scalar comparisons, clamping and rounding, unit conversions, float
 * wrappers over double-precision System.Math, spring motion, polynomial root solvers, Gaussian and
 * spline evaluators, and a Simpson integrator. No member keeps state, so calls may come in any
 * order. Some build on others: Round uses Floor, the int Loop uses Round, ConstrainedLerp feeds
 * Lerp into ConstrainWithinInclusive, SolveCubic uses Cbrt, and Simpson samples balf.
 */
using System;
using System.Windows.Media.Media3D;

namespace Aurora.Edit3D.MathHelper
{
    internal class MathFunctions
    {
        /// <summary>
        /// Has Matrix44.LookAt fill a 4x4 matrix from eye, at and up, then copies it entry by entry
        /// into a new Matrix3D wrapped in a MatrixTransform3D.
        /// </summary>
        public static Transform3D BuildMatrixTransformCollectionFromOrthonormals(Vector3D eye, Vector3D at, Vector3D up)
        {
            Matrix44 lookAt = new Matrix44();
            lookAt.LookAt(eye, at, up);
            MatrixTransform3D mat = new MatrixTransform3D();
            // Matrix3D names the first three entries of its fourth row OffsetX, OffsetY and
            // OffsetZ, so M41, M42 and M43 of the look-at matrix land there; every other entry
            // maps by name.
            mat.Matrix = new Matrix3D
            {
                M11 = lookAt.M11,
                M12 = lookAt.M12,
                M13 = lookAt.M13,
                M14 = lookAt.M14,

                M21 = lookAt.M21,
                M22 = lookAt.M22,
                M23 = lookAt.M23,
                M24 = lookAt.M24,

                M31 = lookAt.M31,
                M32 = lookAt.M32,
                M33 = lookAt.M33,
                M34 = lookAt.M34,

                OffsetX = lookAt.M41,
                OffsetY = lookAt.M42,
                OffsetZ = lookAt.M43,
                M44 = lookAt.M44
            };


            return mat; // returning the transform 
        } // Transform3D BuildMatrixTransformCollectionFromOrthonormals()

        #region General Math Utilities
        /// <summary>
        /// True only when the gap is strictly less than tolerance, so a tolerance of zero or below
        /// never matches, even for equal values; NaN on either side also gives false.
        /// </summary>
        public static bool IsNear(double checkValue, double isNearValue, double tolerance)
        {
            return (tolerance > Math.Abs(checkValue - isNearValue));
        } // bool IsNear()

        /// <summary>
        /// Both ends count as inside; a NaN value or bound fails both comparisons and gives false.
        /// </summary>
        public static bool IsBetweenInclusive(double checkValue, double lowerBound, double upperBound)
        {
            if ((checkValue >= lowerBound) && (checkValue <= upperBound))
                return (true);
            return (false);
        } // bool IsBetweenInclusive()

        /// <summary>
        /// Both ends are excluded, so 1.0 is not between 1.0 and 2.0.
        /// </summary>
        public static bool IsBetweenExclusive(double checkValue, double lowerBound, double upperBound)
        {
            if ((checkValue > lowerBound) && (checkValue < upperBound))
                return (true);
            return (false);
        } // bool IsBetweenExclusive()

        /// <summary>
        /// C# remainder keeps the dividend's sign, so -3 % 2 is -1; testing for nonzero rather than
        /// for 1 still reports negative odd numbers as odd.
        /// </summary>
        public static bool IsOdd(int checkValue)
        {
            bool odd = false;

            if ((checkValue % 2) != 0)
                odd = true;

            return (odd);
        } // bool IsOdd() 

        /// <summary>
        /// Counts set bits by shifting right until the value is zero; exactly one set bit means a
        /// power of two, so 8 (binary 1000) gives true, 6 (binary 110) false, and 0, with no bits
        /// set, false.
        /// </summary>
        public static bool IsPowerOf2(uint checkValue)
        {
            int bitCount = 0;

            while (0 != checkValue)
            {
                if (1 == (checkValue & 1))
                    bitCount++;
                checkValue >>= 1;
            }

            if (1 == bitCount)
                return (true);

            return (false);
        } // bool IsPowerOf2()

        /// <summary>
        /// Atan2 of the cross product's length against the dot product gives the unsigned angle in
        /// [0, π]; when the cross product points along axisOfRotation the angle becomes 2π minus
        /// itself, so results span a full turn. Example: v0 = X, v1 = Y, axis = Z gives cross = Z
        /// and base angle π/2, which becomes about 3π/2.
        /// </summary>
        public static double GetRadAngleBetween(Vector3D v0, Vector3D v1, Vector3D axisOfRotation)
        {
            double dot = Vector3D.DotProduct(v0, v1);
            Vector3D cross = Vector3D.CrossProduct(v0, v1);
            double angle = Math.Atan2(cross.Length, dot);

            if (Vector3D.DotProduct(cross, axisOfRotation) > 0)
            {
                angle = (2.0 * (float)Math.PI) - angle;
            } // if

            return (angle);
        }

        public static int Floor(double fValue)
        {
            return (int)Math.Floor(fValue);
        }

        /// <summary>
        /// Rounds toward positive infinity: 1.2 gives 2, -1.8 gives -1.
        /// </summary>
        public static int Roof(double fValue)
        {
            return (int)Math.Ceiling(fValue);
        }

        /// <summary>
        /// Halves round upward: 2.5 gives 3, while -2.5 floors to -3, has fraction 0.5 and becomes
        /// -2.
        /// </summary>
        public static int Round(double fValue)
        {
            int iIntegerPart = -1;

            iIntegerPart = Floor(fValue);

            double fFractionalPart = fValue - iIntegerPart;

            if (fFractionalPart >= 0.5)
                iIntegerPart++;

            return (iIntegerPart);
        }

        /// <summary>
        /// Each trigonometric wrapper widens the float to double, calls System.Math and narrows the
        /// result back to float.
        /// </summary>
        public static float Cos(float radians)
        {
            return ((float)Math.Cos((double)radians));
        }

        public static float Sin(float radians)
        {
            return ((float)Math.Sin((double)radians));
        }

        public static float Tan(float a)
        {
            return ((float)Math.Tan((double)a));
        }

        public static float Acos(float x)
        {
            return ((float)Math.Acos((double)x));
        }

        public static float Asin(float x)
        {
            return ((float)Math.Asin((double)x));
        }

        public static float Atan(float x)
        {
            return ((float)Math.Atan((double)x));
        }

        /// <summary>
        /// Math.Atan2 takes (y, x), so the argument named x here is passed as the y coordinate.
        /// </summary>
        public static float Atan2(float x, float y)
        {
            return ((float)Math.Atan2((double)x, (double)y));
        }

        public static float Tanh(float val)
        {
            return ((float)Math.Tanh((double)val));
        }

        public static float Sqrt(float x)
        {
            return ((float)(Math.Sqrt((double)x)));
        } // float Sqrt()

        /// <summary>
        /// Math.Pow returns NaN for a negative base with a fractional exponent, so negatives go
        /// through symmetry: -8 becomes -(8^(1/3)) = -2.
        /// </summary>
        public static double Cbrt(double x)
        {
            if (x >= 0)
            {
                return Math.Pow(x, 1 / (double)3.0);
            }
            else
            {
                return -Math.Pow(-x, 1 / (double)3.0);
            }
        } // double Cbrt()

        public enum LINE_INTERSECT_RESULT
        {
            INTERSECT_INVALID = -1,
            INTERSECT_TRUE = 0,
            INTERSECT_FALSE = 1,
            INTERSECT_PARALLEL = 2,
            INTERSECT_COINCIDENT = 3,
            INTERSECT_NOLINE = 4
        };

        public static float ConstrainAboveInclusive(float checkValue, float lowerBound)
        {
            return (Math.Max(checkValue, lowerBound));
        }

        public static float ConstrainBelowInclusive(float checkValue, float upperBound)
        {
            return (Math.Min(checkValue, upperBound));
        }

        /// <summary>
        /// The upper bound is applied first and the lower bound last, so when lowerBound exceeds
        /// upperBound the result is lowerBound; 7 within [0, 5] gives 5, -1 gives 0.
        /// </summary>
        public static float ConstrainWithinInclusive(float checkValue, float lowerBound, float upperBound)
        {
            float value = ConstrainBelowInclusive(checkValue, upperBound);
            return (ConstrainAboveInclusive(value, lowerBound));
        }

        public static double ConstrainAboveInclusive(double checkValue, double lowerBound)
        {
            return (Math.Max(checkValue, lowerBound));
        }

        public static double ConstrainBelowInclusive(double checkValue, double upperBound)
        {
            return (Math.Min(checkValue, upperBound));
        }

        public static double ConstrainWithinInclusive(double checkValue, double lowerBound, double upperBound)
        {
            double value = ConstrainBelowInclusive(checkValue, upperBound);
            return (ConstrainAboveInclusive(value, lowerBound));
        }

        public static int ConstrainAboveInclusive(int checkValue, int lowerBound)
        {
            return (Math.Max(checkValue, lowerBound));
        }

        public static int ConstrainBelowInclusive(int checkValue, int upperBound)
        {
            return (Math.Min(checkValue, upperBound));
        }

        public static int ConstrainWithinInclusive(int checkValue, int lowerBound, int upperBound)
        {
            int value = ConstrainBelowInclusive(checkValue, upperBound);
            return (ConstrainAboveInclusive(value, lowerBound));
        }

        /// <summary>
        /// Moves velocity toward zero by deceleration × timeTick and stops at zero rather than
        /// crossing it: velocity 5, deceleration 2, tick 1 gives 3; -5 gives -3; 1 gives 0.
        /// </summary>
        public static double ApplyDeceleration(double velocity, double deceleration, double timeTick)
        {
            double value = velocity;
            double amount = deceleration * timeTick; // delta amount

            if (value > amount)
                value -= amount;
            else if (value < -amount)
                value += amount;
            else
                value = 0;

            return (value);
        }

        /// <summary>
        /// π is narrowed to float before the double arithmetic, so these four conversions carry
        /// only about seven significant digits of π.
        /// </summary>
        public static double DegToRad(double degrees)
        {
            return (degrees * ((float)Math.PI / 180.0));
        }

        public static double RadToDeg(double radians)
        {
            return (radians * (180.0 / (float)Math.PI));
        }

        public static double RadToRev(double radians)
        {
            return (radians / (2.0 * (float)Math.PI));
        }

        public static double RevToRad(double revolutions)
        {
            return (revolutions * (2.0 * (float)Math.PI));
        }
        #endregion

        #region Interpolation Utilities
        /// <summary>
        /// Wraps src into the range that starts at _min and has length _max - _min. The remainder
        /// keeps the sign of src - _min, so a negative one is shifted by the whole range, which
        /// adding _max does because _max = _min + range. With _min 2, _max 10: src 11 gives 9 % 8 =
        /// 1, then 3; src 1 gives -1, then 9.
        /// </summary>
        public static double Loop(double src, double _min, double _max)
        {
            double t = (src - _min) % (_max - _min);
            if (t < 0)
                t = t + _max;
            else
                t = t + _min;
            return t;

        }

        /// <summary>
        /// Same wrap done in float arithmetic, with Round turning the result back into an int.
        /// </summary>
        public static int Loop(int src, int _min, int _max)
        {
            float t = (src - (float)_min) % (_max - (float)_min);
            if (t < 0)
                t = t + _max;
            else
                t = t + _min;
            return Round(t);

        }
        /// <summary>
        /// Evaluates the line through (time0, value0) and (time1, value1) at lerpTime and
        /// extrapolates outside the interval: (0, 10) and (2, 20) give slope 5 and offset 10, so
        /// lerpTime 1 gives 15 and 4 gives 30. Equal times divide by zero.
        /// </summary>
        public static double Lerp(double value0, double time0, double value1, double time1, double lerpTime)
        {
            double slope = (value1 - value0) / (time1 - time0);
            double yOffset = value1 - slope * time1;
            double newVal = slope * lerpTime + yOffset;
            return (newVal);
        } // double Lerp()

        /// <summary>
        /// Clamps the line value to [value0, value1]; since the clamp applies value1 first and
        /// value0 last, a pair with value0 &gt; value1 always returns value0.
        /// </summary>
        public static double ConstrainedLerp(double value0, double time0, double value1, double time1, double lerpTime)
        {
            return (MathFunctions.ConstrainWithinInclusive(Lerp(value0, time0, value1, time1, lerpTime), value0, value1));
        } // double ConstrainedLerp()

        /// <summary>
        /// Zero counts as positive and returns 1.
        /// </summary>
        public static int Sign(int v)
        {
            return (v < 0) ? -1 : 1;
        } // int Sign()

        public static double Sign(double v)
        {
            return (v < 0) ? -1 : 1;
        } // double Sign()
        #endregion

        #region Spring Damp

        /// <summary>
        /// vLength points from desiredPosition to currPosition. The spring term k × (springLength -
        /// length) turns negative once stretched past springLength and pulls back along that
        /// direction; the damping term adds springDamp times the projection of (prevPosition -
        /// desiredPosition) × deltaTime onto it. Example: springLength 0, length 2, k 1, damp 0,
        /// deltaTime 0.5 give force -2 and a step of 1 toward the target.
        /// </summary>
        public static Vector3D SpringDamp(Vector3D currPosition, Vector3D prevPosition,
                                          Vector3D desiredPosition, double deltaTime,
                                          double springConstant, double springDamp, double springLength)
        {
            // calculate length vec
            Vector3D vLength = currPosition - desiredPosition;
            // Exact zero only; the early return that follows avoids dividing by length and
            // normalising a zero vector.
            double length = vLength.Length;

            // return the desired position if the lengths match
            if (length == 0)
                return (desiredPosition);

            // calculate deltalen vec
            Vector3D vDeltaLen = (prevPosition - desiredPosition) * deltaTime;

            // calculate spring force
            double forceSpring = springConstant * (springLength - length) + springDamp * (Vector3D.DotProduct(vLength, vDeltaLen) / length);
            // Normalising after the force keeps the original length for the damping division; the
            // unit vector is then scaled to force × deltaTime.
            vLength.Normalize();

            vLength *= forceSpring * deltaTime;

            // return new position
            return (currPosition + vLength);

        } // Vector3D SpringDamp()
        #endregion

        #region Advanced Math Functions
        #region Quadratic and Cubic Solutions

        /// <summary>
        /// solutions stays null for a negative discriminant, holds one root when it is exactly
        /// zero, and otherwise two, with the + root first: a 1, b -3, c 2 gives discriminant 1 and
        /// [2, 1]. The zero test is exact, and a = 0 divides by zero.
        /// </summary>
        public static void SolveQuadratic(double a, double b, double c, out double[] solutions)
        {
            solutions = null;
            double discrim = (b * b) - (4 * a * c);

            if (discrim > 0)
            {
                solutions = new double[2];
                solutions[0] = (-b + Math.Sqrt(discrim)) / (2.0 * a);
                solutions[1] = (-b - Math.Sqrt(discrim)) / (2.0 * a);
            }
            else if (discrim == 0)
            {
                solutions = new double[1];
                solutions[0] = (-b) / (2.0 * a);
            }
            else
                return;
        } // void SolveQuadratic()

        /// <summary>
        /// Divides through by a and substitutes x = t - b/(3a) to get t³ + qt + r = 0, then chooses
        /// Cardano's formula or the trigonometric form by the sign of discrim; a NaN discriminant
        /// matches no branch and leaves solutions null. Example x³ - 6x² + 11x - 6: q = -1, r = 0,
        /// discrim = -1/27, and the trigonometric branch returns 3, 1, 2 in that order.
        /// </summary>
        public static void SolveCubic(double a, double b, double c, double d, out double[] solutions,
                                      bool returnOnlyUniqueSolutions)
        {
            solutions = null;
            double q = ((3 * c / a) - (b * b / (a * a))) / 3.0;
            double r = (2 * (b * b * b) / (a * a * a) - (9 * b * c / (a * a)) + 27 * d / a) / 27.0;
            double discrim = r * r / 4.0 + q * q * q / 27.0;
            double s1, s2, phi, t1, t2, s3, d1, d2, d3, d4, u;

            // Positive discriminant: one real root, the sum of two real cube roots, with Cbrt
            // keeping their signs.
            if (discrim > 0)
            {
                s1 = -(r / 2.0) + Math.Sqrt(discrim);
                t1 = Cbrt(s1);
                s2 = -(r / 2.0) - Math.Sqrt(discrim);
                t2 = Cbrt(s2);

                solutions = new double[1];
                solutions[0] = t1 + t2 - (b / (3 * a));
            }
            else if (discrim == 0)
            {
                // Zero discriminant: cbrt(r/2) - b/(3a) is the repeated root and -2·cbrt(r/2) -
                // b/(3a) the single one; with returnOnlyUniqueSolutions set, only the repeated
                // root is returned, otherwise all three with it listed twice.
                s3 = Cbrt(r / 2.0) - (b / (3 * a));
                solutions = new double[1];
                solutions[0] = s3;
                if (!returnOnlyUniqueSolutions)
                {
                    solutions = new double[3];
                    solutions[0] = s3;
                    solutions[1] = s3;
                    solutions[2] = -2.0 * Cbrt(r / 2.0) - (b / (3 * a));
                } // if
            }
            else if (discrim < 0)
            {
                // Negative discriminant gives three real roots: d1 = sqrt(-q³/27) is the modulus
                // of the complex Cardano term and d3 its angle, so each root is d1's cube root
                // times a cosine of d3/3 shifted by 0 or ±120 degrees; 1.7320508 is √3 at float
                // precision.
                d1 = Math.Sqrt(((r * r) / 4.0) - discrim);
                d2 = Cbrt(d1);
                d3 = Math.Acos(-(r / (2.0 * d1)));
                d4 = -d2;
                u = -(b / (3.0 * a));

                solutions = new double[3];
                solutions[0] = 2.0 * d2 * Math.Cos(d3 / 3.0) - (b / (3.0 * a));
                solutions[1] = d4 * (Math.Cos(d3 / 3.0) + 1.7320508f * Math.Sin(d3 / 3.0)) + u;
                solutions[2] = d4 * (Math.Cos(d3 / 3.0) - 1.7320508f * Math.Sin(d3 / 3.0)) + u;
            }
            else
                return;
        } // void SolveCubic()

        #endregion Quadratic and Cubic Solutions
        #endregion Advanced Math Functions

        #region Gaussian Functions
        /// <summary>
        /// Box–Muller transform: two uniform samples become two standard normal samples sharing the
        /// radius sqrt(-2 ln X1); X1 must lie in (0, 1], since zero makes the logarithm infinite.
        /// </summary>
        public static void ApplyStandardGaussianFilter(double uniformDistributedX1, double uniformDistributedX2,
                                                       ref double GaussianFilteredX1,
                                                       ref double GaussianFilteredX2)
        {
            GaussianFilteredX1 = Math.Sqrt(-2.0 * Math.Log(uniformDistributedX1)) * Math.Cos(2.0 * ((float)Math.PI) * (uniformDistributedX2));
            GaussianFilteredX2 = Math.Sqrt(-2.0 * Math.Log(uniformDistributedX1)) * Math.Sin(2.0 * ((float)Math.PI) * (uniformDistributedX2));
        }

        /// <summary>
        /// Piecewise parabola: 4x² below 0.5 and 4(x - 1)² from 0.5 on, so 0 at x = 0 and x = 1 and
        /// 1 at x = 0.5; x = 0.25 gives 0.25. Outside [0, 1] it keeps growing.
        /// </summary>
        public static double UnitSpikeFunction(double x)
        {
            double ret = 0;

            if (x < 0.5)
                ret = x * x;
            else
                ret = (x - 1) * (x - 1);

            return (ret * 4.0);
        }

        /// <summary>
        /// Normal density exp(-(x - mean)²/(2σ²)) / (σ√(2π)) with e and π at float precision; x =
        /// mean and σ = 1 give about 0.3989, and σ = 0 divides by zero.
        /// </summary>
        public static double GaussianProbability(double x, double mean, double standardDeviation)
        {
            double probability = Math.Pow((float)Math.E, -((x - mean) * (x - mean) / (2.0 * standardDeviation * standardDeviation))) / (standardDeviation * Math.Sqrt(2.0 * (float)Math.PI));

            return probability;
        }

        #endregion Gaussian Functions

        #region Spline Utilities
        /// <summary>
        /// Uniform Catmull-Rom: the curve runs from point2 at s = 0 to point3 at s = 1, with point1
        /// and point4 shaping the tangents. The basis weights are doubled, hence the final division
        /// by 2: at s = 0 only 2 × point2 remains.
        /// </summary>
        public static Vector3D SolveCatmullRom3(Vector3D point1, Vector3D point2, Vector3D point3, Vector3D point4,
                                                  double s)
        {
            double s_2 = s * s;
            double s_3 = s_2 * s;

            Vector3D p0 = (-s_3 + 2 * s_2 - s) * point1;
            Vector3D p1 = (3 * s_3 - 5 * s_2 + 2) * point2;
            Vector3D p2 = (-3 * s_3 + 4 * s_2 + s) * point3;
            Vector3D p3 = (s_3 - s_2) * point4;

            return ((p0 + p1 + p2 + p3) / 2);

        } // Vector3D SolveCatmullRom3()

        /// <summary>
        /// Cubic Hermite from point1 at s = 0 to point2 at s = 1, leaving along tangent1 and
        /// arriving along tangent2; the two point weights always sum to 1.
        /// </summary>
        public static Vector3D SolveHermite3(Vector3D point1, Vector3D tangent1, Vector3D point2, Vector3D tangent2,
                                               double s)
        {
            double s_2 = s * s;
            double s_3 = s_2 * s;

            Vector3D p0 = (2 * s_3 - 3 * s_2 + 1) * point1;
            Vector3D p1 = (-2 * s_3 + 3 * s_2) * point2;
            Vector3D p2 = (s_3 - 2 * s_2 + s) * tangent1;
            Vector3D p3 = (s_3 - s_2) * tangent2;

            return (p0 + p1 + p2 + p3);
        } // Vector3D SolveHermite3()
        #endregion Spline Utilities

        #region TCB
        /// <summary>
        /// Kochanek–Bartels interpolation on the segment from (t0, p0) to (t1, p1), with pprev at
        /// tprev before it and p3 at t2 after it. The outgoing tangent at p0 blends p0 - pprev and
        /// p1 - p0 through the key-0 settings, the incoming tangent at p1 blends p1 - p0 and p3 -
        /// p1 through the key-1 settings, and adj0 and adj1 rescale them for unevenly spaced keys.
        /// </summary>
        public static double SolveTCB(double tprev, double pprev,
                                        double t0, double p0, double tension0, double continuity0, double bias0,
                                        double t1, double p1, double tension1, double continuity1, double bias1,
                                        double t2, double p3, double t)
        {
            // Maps t to 0 at t0 and 1 at t1; equal key times divide by zero.
            double parameter = (t - t0) / (t1 - t0);
            double delta = t1 - t0;
            double adj0 = delta / (t1 - tprev);
            double adj1 = delta / (t2 - t0);

            double tensionFactor0 = (1 - tension0) * (1 + continuity0) * (1 + bias0);
            double tensionFactor1 = (1 - tension0) * (1 - continuity0) * (1 - bias0);
            double tensionFactor2 = (1 - tension1) * (1 - continuity1) * (1 + bias1);
            double tensionFactor3 = (1 - tension1) * (1 + continuity1) * (1 - bias1);

            double delta_p = p1 - p0;

            double[] basis = new double[4];

            double parameter2 = parameter * parameter;
            double parameter3 = parameter * parameter2;

            // 3u² - 2u³ is the Hermite blend, and the tangent weights vanish at both ends, so the
            // result is p0 at t = t0 and p1 at t = t1 whatever the tangents.
            double parameter32 = 3 * parameter2 - parameter3 - parameter3;

            basis[0] = 1 - parameter32;
            basis[1] = parameter32;
            basis[2] = parameter3 - parameter2 - parameter2 + parameter;
            basis[3] = parameter3 - parameter2;

            return (basis[0] * p0 + basis[1] * p1 + basis[2] * (adj0 * (tensionFactor0 * (p0 - pprev) + tensionFactor1 * delta_p)) + basis[3] * (adj1 * (tensionFactor2 * delta_p + tensionFactor3 * (p3 - p1))));
        }
        #endregion
        #region Arc Length
        /// <summary>
        /// Composite Simpson integration of balf over [a, b] that doubles the panel count each
        /// pass. The end values are summed once, and when the step halves the previous odd-point
        /// sum joins sum_of_mids, so only the new odd points are evaluated.
        /// </summary>
        private static float Simpson(float a, float b, int n_limit, float TOLERANCE, float q1, float q2, float q3, float q4, float q5)
        {
            int n = 1;
            float h1 = (b - a) / 6;
            float sum_of_end_points = balf(a, q1, q2, q3, q4, q5) + balf(b, q1, q2, q3, q4, q5);
            float h = (b - a) / 2;
            float sum_of_mids = 0;
            float sum_of_odds = balf(a + h, q1, q2, q3, q4, q5);
            float I1 = h1 * (sum_of_end_points + 2 * sum_of_mids + 4 * sum_of_odds);
            // Seeding I0 at twice I1 makes the first relative change exactly 1, so at least one
            // refinement runs unless I1 is zero or TOLERANCE is 1 or more.
            float I0 = 2 * I1;
            // Stops when n reaches n_limit, the estimate is zero, or the relative change drops to
            // TOLERANCE; n runs through powers of two, so n_limit 16 allows passes at n = 2, 4, 8
            // and 16.
            while (n < n_limit && System.Math.Abs(I1) > 0 && System.Math.Abs((I1 - I0) / I1) > TOLERANCE)
            {
                n = 2 * n;
                h1 /= 2;
                h /= 2;
                sum_of_mids += sum_of_odds;
                sum_of_odds = 0;
                I0 = I1;
                float w = h;
                // The new samples are the odd multiples of the halved step, a + h, a + 3h and so
                // on, n of them.
                for (int i = 1; i < 2 * n; i += 2)
                {
                    float t = a + i * w;
                    sum_of_odds = sum_of_odds + balf(t, q1, q2, q3, q4, q5);
                }
                I1 = h1 * (sum_of_end_points + 2 * sum_of_mids + 4 * sum_of_odds);
            }
            return I1;
        }

        /// <summary>
        /// Square root of the quartic q1·t⁴ + q2·t³ + q3·t² + q4·t + q5 in Horner form; a negative
        /// quartic value gives NaN.
        /// </summary>
        private static float balf(float t, float q1, float q2, float q3, float q4, float q5)
        {
            float root_in = q5 + t * (q4 + t * (q3 + t * (q2 + t * q1)));
            return MathFunctions.Sqrt(root_in);
        }
        #endregion
        #region Sigmoid
        /// <summary>
        /// Logistic function 1 / (1 + e^-x): x = 0 gives 0.5, and for large negative x Math.Exp
        /// overflows to infinity, so the result goes to 0.
        /// </summary>
        public static double Sigmoid(double x)
        {
            double expEx = Math.Exp(-x);
            double sig = 1 / (1 + expEx);

            return sig;
        }
        #endregion
    }
}
