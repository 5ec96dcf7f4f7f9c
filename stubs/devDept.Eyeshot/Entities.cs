// Stand-in for devDept.Eyeshot.Entities: the drawing entities (lines, polylines, composite curves,
// points, texts and block references) with their layer, colour, visibility, bounding box and
// transformation.
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public enum colorMethodType
    {
        byLayer,
        byEntity,
        byParent,
    }

    public abstract class Entity
    {
        public string LayerName { get; set; } = "0";

        public System.Drawing.Color Color { get; set; } = System.Drawing.Color.Black;

        public colorMethodType ColorMethod { get; set; } = colorMethodType.byLayer;

        public bool Visible { get; set; } = true;

        public bool Selected { get; set; }

        public object EntityData { get; set; }

        /// <summary>The defining points of the entity.</summary>
        protected abstract IEnumerable<Point3D> Points { get; }

        /// <summary>
        /// This stub works out the box from the defining points on every read, and BoxMax does the
        /// same. So the box is there even before Regen, which is empty here. In Eyeshot the
        /// bounding box is computed when the entity is regenerated, and BoxMin and BoxMax are null
        /// until then.
        /// </summary>
        public Point3D BoxMin => Points.Any() ? new Point3D(Points.Min(p => p.X), Points.Min(p => p.Y), Points.Min(p => p.Z)) : null;

        public Point3D BoxMax => Points.Any() ? new Point3D(Points.Max(p => p.X), Points.Max(p => p.Y), Points.Max(p => p.Z)) : null;

        public virtual void TransformBy(Transformation transformation)
        {
            foreach (var point in Points) point.TransformBy(transformation);
        }

        public void Translate(double dx, double dy, double dz = 0) => TransformBy(new Translation(dx, dy, dz));

        public void Translate(Vector3D delta) => TransformBy(new Translation(delta));

        public void Rotate(double angleInRadians, Vector3D axis, Point3D center) => TransformBy(new Rotation(angleInRadians, axis, center));

        public void Scale(Point3D center, double factor) => TransformBy(new Scaling(center, factor));

        public abstract object Clone();

        /// <summary>A text listing of the entity's type, layer and defining points.</summary>
        public virtual string Dump() => $"{GetType().Name} Layer={LayerName} Color={Color.Name} Visible={Visible} Points=[{string.Join("; ", Points)}]";

        /// <summary>Recomputes the entity's display data; the stand-in keeps none.</summary>
        public virtual void Regen(double chordalError)
        {
        }

        protected T CopyBaseTo<T>(T copy) where T : Entity
        {
            copy.LayerName = LayerName;
            copy.Color = Color;
            copy.ColorMethod = ColorMethod;
            copy.Visible = Visible;
            copy.EntityData = EntityData;
            return copy;
        }
    }

    public interface ICurve
    {
        Point3D StartPoint { get; }
        Point3D EndPoint { get; }
        bool IsClosed { get; }
        double Length();
    }

    public class Line : Entity, ICurve
    {
        public Line(Point3D start, Point3D end)
        {
            StartPoint = start;
            EndPoint = end;
        }

        public Line(double x1, double y1, double x2, double y2) : this(new Point3D(x1, y1), new Point3D(x2, y2))
        {
        }

        public Point3D StartPoint { get; set; }

        public Point3D EndPoint { get; set; }

        public bool IsClosed => false;

        public double Length() => StartPoint.DistanceTo(EndPoint);

        protected override IEnumerable<Point3D> Points => new[] { StartPoint, EndPoint };

        public override object Clone() => CopyBaseTo(new Line(StartPoint.Clone(), EndPoint.Clone()));
    }

    /// <summary>A polyline through its vertices; it is closed when the last vertex equals the first.</summary>
    public class LinearPath : Entity, ICurve
    {
        public LinearPath(params Point3D[] vertices)
        {
            Vertices = vertices;
        }

        public LinearPath(IList<Point3D> vertices) : this(vertices.ToArray())
        {
        }

        public Point3D[] Vertices { get; set; }

        public Point3D StartPoint => Vertices.FirstOrDefault();

        public Point3D EndPoint => Vertices.LastOrDefault();

        public bool IsClosed => Vertices.Length > 2 && Vertices[0].DistanceTo(Vertices[Vertices.Length - 1]) == 0;

        public double Length()
        {
            double length = 0;
            for (var i = 1; i < Vertices.Length; i++) length += Vertices[i - 1].DistanceTo(Vertices[i]);
            return length;
        }

        protected override IEnumerable<Point3D> Points => Vertices;

        public override object Clone() => CopyBaseTo(new LinearPath(Vertices.Select(v => v.Clone()).ToArray()));
    }

    /// <summary>A curve made of curves joined end to end.</summary>
    public class CompositeCurve : Entity, ICurve
    {
        public CompositeCurve(params ICurve[] curves)
        {
            CurveList = curves.ToList();
        }

        public CompositeCurve(IEnumerable<ICurve> curves) : this(curves.ToArray())
        {
        }

        public List<ICurve> CurveList { get; set; }

        public Point3D StartPoint => CurveList.FirstOrDefault()?.StartPoint;

        public Point3D EndPoint => CurveList.LastOrDefault()?.EndPoint;

        public bool IsClosed => CurveList.Count > 0 && StartPoint.DistanceTo(EndPoint) == 0;

        /// <summary>The start point of every curve and the end point of the last.</summary>
        public Point3D[] Vertices => CurveList.Select(c => c.StartPoint).Concat(CurveList.Count > 0 ? new[] { EndPoint } : new Point3D[0]).ToArray();

        public double Length() => CurveList.Sum(c => c.Length());

        protected override IEnumerable<Point3D> Points => CurveList.OfType<Entity>().SelectMany(EntityPoints);

        private static IEnumerable<Point3D> EntityPoints(Entity entity) => entity switch
        {
            Line line => new[] { line.StartPoint, line.EndPoint },
            LinearPath path => path.Vertices,
            CompositeCurve curve => curve.CurveList.OfType<Entity>().SelectMany(EntityPoints),
            _ => Enumerable.Empty<Point3D>(),
        };

        public override object Clone() => CopyBaseTo(new CompositeCurve(CurveList.OfType<Entity>().Select(e => (ICurve)e.Clone())));
    }

    public class Point : Entity
    {
        public Point(Point3D position)
        {
            Position = position;
        }

        public Point(double x, double y, double z = 0) : this(new Point3D(x, y, z))
        {
        }

        public Point3D Position { get; set; }

        /// <summary>A point starts and ends at its position.</summary>
        public Point3D StartPoint => Position;

        public Point3D EndPoint => Position;

        protected override IEnumerable<Point3D> Points => new[] { Position };

        public override object Clone() => CopyBaseTo(new Point(Position.Clone()));
    }

    public class Text : Entity
    {
        public Text(Point3D insertionPoint, string textString, double height)
        {
            InsertionPoint = insertionPoint;
            TextString = textString;
            Height = height;
        }

        public Point3D InsertionPoint { get; set; }

        public string TextString { get; set; }

        public double Height { get; set; }

        protected override IEnumerable<Point3D> Points => new[] { InsertionPoint };

        public override object Clone() => CopyBaseTo(new Text(InsertionPoint.Clone(), TextString, Height));
    }

    /// <summary>An insert of a block at a place, by the block's name.</summary>
    public class BlockReference : Entity
    {
        public BlockReference(string blockName) : this(new Transformation(), blockName)
        {
        }

        public BlockReference(Transformation transformation, string blockName)
        {
            Transformation = transformation;
            BlockName = blockName;
        }

        public BlockReference(Point3D insertionPoint, string blockName, double rotationInRadians)
            : this(new Translation(insertionPoint.X, insertionPoint.Y, insertionPoint.Z) * new Rotation(rotationInRadians, Vector3D.AxisZ), blockName)
        {
        }

        public string BlockName { get; set; }

        public Transformation Transformation { get; set; }

        public Point3D InsertionPoint => Transformation.Transform(Point3D.Origin);

        protected override IEnumerable<Point3D> Points => new[] { InsertionPoint };

        public override void TransformBy(Transformation transformation) => Transformation = transformation * Transformation;

        /// <summary>The entities of the referenced block, placed by this reference's transformation (copies).</summary>
        public Entity[] GetEntities(BlockKeyedCollection blocks, object parent)
        {
            if (!blocks.Contains(BlockName)) return new Entity[0];
            return blocks[BlockName].Entities.Select(e =>
            {
                var copy = (Entity)e.Clone();
                copy.TransformBy(Transformation);
                return copy;
            }).ToArray();
        }

        public override object Clone() => CopyBaseTo(new BlockReference(Transformation * new Transformation(), BlockName));
    }
}
