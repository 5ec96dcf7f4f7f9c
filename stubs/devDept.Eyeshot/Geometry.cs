// Stand-in for devDept.Geometry: points, vectors, planes and affine transformations (4x4 matrices).
using System;

namespace devDept.Geometry
{
    /// <summary>
    /// This stub lists only six units. The library's linearUnitsType has more, among them
    /// kilometres and miles, and code that names those has no member to use here.
    /// </summary>
    public enum linearUnitsType
    {
        Unitless,
        Inches,
        Feet,
        Millimeters,
        Centimeters,
        Meters,
    }

    public class Point2D
    {
        public Point2D()
        {
        }

        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public override string ToString() => $"{X}, {Y}";
    }

    public class Point3D
    {
        public Point3D()
        {
        }

        public Point3D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        public static Point3D Origin => new Point3D(0, 0, 0);

        public double DistanceTo(Point3D other) => Math.Sqrt((X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y) + (Z - other.Z) * (Z - other.Z));

        public virtual Point3D Clone() => new Point3D(X, Y, Z);

        public void TransformBy(Transformation transformation)
        {
            var p = transformation.Apply(X, Y, Z, 1);
            X = p.x;
            Y = p.y;
            Z = p.z;
        }

        public static Point3D operator +(Point3D a, Vector3D b) => new Point3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public static Vector3D operator -(Point3D a, Point3D b) => new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public override string ToString() => $"{X}, {Y}, {Z}";
    }

    public class Vector3D
    {
        public Vector3D()
        {
        }

        /// <summary>The vector from one point to another.</summary>
        public Vector3D(Point3D from, Point3D to) : this(to.X - from.X, to.Y - from.Y, to.Z - from.Z)
        {
        }

        public Vector3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        public static Vector3D AxisX => new Vector3D(1, 0, 0);

        public static Vector3D AxisY => new Vector3D(0, 1, 0);

        public static Vector3D AxisZ => new Vector3D(0, 0, 1);

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public Vector3D AsNormalized()
        {
            var length = Length;
            return length == 0 ? new Vector3D(X, Y, Z) : new Vector3D(X / length, Y / length, Z / length);
        }
    }

    /// <summary>A plane through an origin with a normal.</summary>
    public class Plane
    {
        public Plane(Point3D origin, Vector3D normal)
        {
            Origin = origin;
            Normal = normal.AsNormalized();
        }

        public Point3D Origin { get; }

        public Vector3D Normal { get; }

        public static Plane XY => new Plane(Point3D.Origin, Vector3D.AxisZ);

        public static Plane ZX => new Plane(Point3D.Origin, Vector3D.AxisY);

        public static Plane YZ => new Plane(Point3D.Origin, Vector3D.AxisX);
    }

    /// <summary>An affine transformation as a 4x4 matrix (row-major, column vectors).</summary>
    public class Transformation
    {
        protected readonly double[,] Matrix = new double[4, 4];

        public Transformation()
        {
            for (var i = 0; i < 4; i++) Matrix[i, i] = 1;
        }

        public static Transformation CreateIdentity() => new Transformation();

        /// <summary>The mirror image through the plane.</summary>
        public static Transformation CreateReflection(Plane plane)
        {
            var t = new Transformation();
            var n = new[] { plane.Normal.X, plane.Normal.Y, plane.Normal.Z };
            var o = new[] { plane.Origin.X, plane.Origin.Y, plane.Origin.Z };
            var d = n[0] * o[0] + n[1] * o[1] + n[2] * o[2];
            for (var i = 0; i < 3; i++)
            {
                for (var j = 0; j < 3; j++) t.Matrix[i, j] = (i == j ? 1 : 0) - 2 * n[i] * n[j];
                t.Matrix[i, 3] = 2 * d * n[i];
            }
            return t;
        }

        public double this[int row, int column]
        {
            get => Matrix[row, column];
            set => Matrix[row, column] = value;
        }

        internal (double x, double y, double z) Apply(double x, double y, double z, double w) =>
            (Matrix[0, 0] * x + Matrix[0, 1] * y + Matrix[0, 2] * z + Matrix[0, 3] * w,
             Matrix[1, 0] * x + Matrix[1, 1] * y + Matrix[1, 2] * z + Matrix[1, 3] * w,
             Matrix[2, 0] * x + Matrix[2, 1] * y + Matrix[2, 2] * z + Matrix[2, 3] * w);

        public Point3D Transform(Point3D point)
        {
            var p = Apply(point.X, point.Y, point.Z, 1);
            return new Point3D(p.x, p.y, p.z);
        }

        /// <summary>This transformation after <paramref name="b"/> (b is applied first).</summary>
        public static Transformation operator *(Transformation a, Transformation b)
        {
            var t = new Transformation();
            for (var i = 0; i < 4; i++)
                for (var j = 0; j < 4; j++)
                {
                    double sum = 0;
                    for (var k = 0; k < 4; k++) sum += a.Matrix[i, k] * b.Matrix[k, j];
                    t.Matrix[i, j] = sum;
                }
            return t;
        }

        public static Point3D operator *(Transformation t, Point3D p) => t.Transform(p);
    }

    public class Translation : Transformation
    {
        public Translation(double dx, double dy, double dz)
        {
            Matrix[0, 3] = dx;
            Matrix[1, 3] = dy;
            Matrix[2, 3] = dz;
        }

        public Translation(double dx, double dy) : this(dx, dy, 0)
        {
        }

        public Translation(Vector3D vector) : this(vector.X, vector.Y, vector.Z)
        {
        }
    }

    /// <summary>A rotation by an angle in radians about an axis through a center.</summary>
    public class Rotation : Transformation
    {
        public Rotation(double angleInRadians, Vector3D axis) : this(angleInRadians, axis, Point3D.Origin)
        {
        }

        public Rotation(double angleInRadians, Vector3D axis, Point3D center)
        {
            var u = axis.AsNormalized();
            double c = Math.Cos(angleInRadians), s = Math.Sin(angleInRadians), t = 1 - c;
            var r = new[,]
            {
                { t * u.X * u.X + c, t * u.X * u.Y - s * u.Z, t * u.X * u.Z + s * u.Y },
                { t * u.X * u.Y + s * u.Z, t * u.Y * u.Y + c, t * u.Y * u.Z - s * u.X },
                { t * u.X * u.Z - s * u.Y, t * u.Y * u.Z + s * u.X, t * u.Z * u.Z + c },
            };
            var o = new[] { center.X, center.Y, center.Z };
            for (var i = 0; i < 3; i++)
            {
                for (var j = 0; j < 3; j++) Matrix[i, j] = r[i, j];
                Matrix[i, 3] = o[i] - (r[i, 0] * o[0] + r[i, 1] * o[1] + r[i, 2] * o[2]);
            }
        }
    }

    /// <summary>A uniform scaling about a center.</summary>
    public class Scaling : Transformation
    {
        public Scaling(double factor) : this(Point3D.Origin, factor)
        {
        }

        public Scaling(Point3D center, double factor) : this(center, factor, factor, factor)
        {
        }

        public Scaling(Point3D center, double x, double y, double z)
        {
            var f = new[] { x, y, z };
            var o = new[] { center.X, center.Y, center.Z };
            for (var i = 0; i < 3; i++)
            {
                Matrix[i, i] = f[i];
                Matrix[i, 3] = o[i] * (1 - f[i]);
            }
        }
    }
}
