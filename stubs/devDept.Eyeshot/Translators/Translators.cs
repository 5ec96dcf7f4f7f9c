// Stand-in for devDept.Eyeshot.Translators: reading a DXF file into layers, blocks and entities
// (ReadAutodesk) and writing them to a DXF file (WriteAutodesk). Handled entities: LINE, LWPOLYLINE,
// POLYLINE/VERTEX, POINT, TEXT and INSERT; other entities are skipped and listed in the log. Files
// are written in the plain R12 form (no handles), whatever version is asked for.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators
{
    public enum autodeskVersionType
    {
        AutoCAD12,
        AutoCAD2000,
        AutoCAD2004,
        AutoCAD2007,
        AutoCAD2010,
        AutoCAD2013,
        AutoCAD2018,
        R2013 = AutoCAD2013,
    }

    public enum attributeReferenceVisibilityType
    {
        FirstAttribute,
        SecondAttribute,
    }

    /// <summary>A work unit that reads a file; AddTo puts what was read into a model.</summary>
    public abstract class ReadFileAsync : WorkUnit
    {
        protected ReadFileAsync(string fileName)
        {
            FilePath = fileName;
        }

        public string FilePath { get; }

        /// <summary>True when the file was read.</summary>
        public bool Result { get; protected set; }

        /// <summary>The text shown while reading.</summary>
        public string ReadingText { get; set; } = "Reading file...";

        public Entity[] Entities { get; protected set; } = new Entity[0];

        public LayerKeyedCollection Layers { get; } = new LayerKeyedCollection();

        public BlockKeyedCollection Blocks { get; } = new BlockKeyedCollection();

        public virtual void AddTo(Control.Design design)
        {
            foreach (var layer in Layers)
                if (!design.Layers.Contains(layer.Name)) design.Layers.Add(layer);
            foreach (var block in Blocks)
                if (!design.Blocks.Contains(block.Name)) design.Blocks.Add(block);
            design.Entities.AddRange(Entities);
        }
    }

    public class ReadAutodesk : ReadFileAsync
    {
        public ReadAutodesk(string fileName) : base(fileName)
        {
        }

        /// <summary>Skip what cannot be read instead of failing.</summary>
        public bool FixErrors { get; set; }

        protected override void DoWork()
        {
            var pairs = DxfPairs.Read(FilePath);
            var log = new StringBuilder();
            var entities = new List<Entity>();
            string section = null;
            Block block = null;
            for (var i = 0; i < pairs.Count; i++)
            {
                var (code, value) = pairs[i];
                if (code != 0) continue;
                switch (value)
                {
                    case "SECTION":
                        section = i + 1 < pairs.Count && pairs[i + 1].Code == 2 ? pairs[i + 1].Value : null;
                        continue;
                    case "ENDSEC":
                        section = null;
                        continue;
                    case "LAYER" when section == "TABLES":
                        var layerData = DxfPairs.Group(pairs, i);
                        var name = DxfPairs.Text(layerData, 2);
                        if (name != null && !Layers.Contains(name))
                            Layers.Add(new Layer(name, DxfColors.FromIndex(Math.Abs(DxfPairs.Int(layerData, 62, 7)))) { Visible = DxfPairs.Int(layerData, 62, 7) >= 0 });
                        continue;
                    case "BLOCK" when section == "BLOCKS":
                        block = new Block(DxfPairs.Text(DxfPairs.Group(pairs, i), 2) ?? "Block" + Blocks.Count);
                        continue;
                    case "ENDBLK" when section == "BLOCKS":
                        if (block != null && !Blocks.Contains(block.Name)) Blocks.Add(block);
                        block = null;
                        continue;
                }
                if (section != "ENTITIES" && !(section == "BLOCKS" && block != null)) continue;
                var entity = ReadEntity(pairs, ref i, log);
                if (entity == null) continue;
                if (block != null) block.Entities.Add(entity);
                else entities.Add(entity);
            }
            foreach (var layerName in entities.Concat(Blocks.SelectMany(b => b.Entities)).Select(e => e.LayerName).Distinct())
                if (!Layers.Contains(layerName)) Layers.Add(new Layer(layerName, DxfColors.FromIndex(7)));
            Entities = entities.ToArray();
            Log = log.ToString();
            Result = true;
        }

        private Entity ReadEntity(List<(int Code, string Value)> pairs, ref int i, StringBuilder log)
        {
            var type = pairs[i].Value;
            var data = DxfPairs.Group(pairs, i);
            Entity entity;
            switch (type)
            {
                case "LINE":
                    entity = new Line(DxfPairs.Point(data, 10), DxfPairs.Point(data, 11));
                    break;
                case "POINT":
                    entity = new Entities.Point(DxfPairs.Point(data, 10));
                    break;
                case "TEXT":
                    // For TEXT this stub reads only the insertion point, the string and the height
                    // (code 40, default 1), while Eyeshot also reads the rotation and alignment
                    // into the text entity.
                    entity = new Text(DxfPairs.Point(data, 10), DxfPairs.Text(data, 1) ?? string.Empty, DxfPairs.Double(data, 40, 1));
                    break;
                case "INSERT":
                    var insertion = DxfPairs.Point(data, 10);
                    var rotation = DxfPairs.Double(data, 50, 0) * Math.PI / 180;
                    var scaleX = DxfPairs.Double(data, 41, 1);
                    var scaleY = DxfPairs.Double(data, 42, 1);
                    entity = new BlockReferenceEx(
                        new Translation(insertion.X, insertion.Y, insertion.Z) * new Rotation(rotation, Vector3D.AxisZ) * new Scaling(Point3D.Origin, scaleX, scaleY, 1),
                        DxfPairs.Text(data, 2));
                    break;
                case "LWPOLYLINE":
                    var xs = data.Where(p => p.Code == 10).Select(p => DxfPairs.ParseDouble(p.Value)).ToList();
                    var ys = data.Where(p => p.Code == 20).Select(p => DxfPairs.ParseDouble(p.Value)).ToList();
                    var vertices = xs.Zip(ys, (x, y) => new Point3D(x, y)).ToList();
                    if ((DxfPairs.Int(data, 70, 0) & 1) != 0 && vertices.Count > 0) vertices.Add(vertices[0].Clone());
                    entity = new LinearPath(vertices);
                    break;
                case "POLYLINE":
                    var points = new List<Point3D>();
                    var closed = (DxfPairs.Int(data, 70, 0) & 1) != 0;
                    var j = i + 1;
                    for (; j < pairs.Count && !(pairs[j].Code == 0 && pairs[j].Value == "SEQEND"); j++)
                        if (pairs[j].Code == 0 && pairs[j].Value == "VERTEX") points.Add(DxfPairs.Point(DxfPairs.Group(pairs, j), 10));
                    i = j;
                    if (closed && points.Count > 0) points.Add(points[0].Clone());
                    entity = new LinearPath(points);
                    break;
                default:
                    log.AppendLine($"{type} skipped");
                    return null;
            }
            entity.LayerName = DxfPairs.Text(data, 8) ?? "0";
            var color = DxfPairs.Int(data, 62, 256);
            if (color > 0 && color < 256)
            {
                entity.Color = DxfColors.FromIndex(color);
                entity.ColorMethod = colorMethodType.byEntity;
            }
            return entity;
        }
    }

    /// <summary>A block reference (INSERT) as read from a file.</summary>
    public class BlockReferenceEx : BlockReference
    {
        public BlockReferenceEx(Transformation transformation, string blockName) : base(transformation, blockName)
        {
        }

        public override object Clone() => CopyBaseTo(new BlockReferenceEx(Transformation * new Transformation(), BlockName));
    }

    public class WriteAutodeskParams
    {
        public WriteAutodeskParams(Document document)
        {
            Blocks = document.Blocks;
            Layers = document.Layers;
            Entities = document.Design.Entities.ToList();
        }

        /// <summary>
        /// This stub ignores materials, textStyles and lineTypes, while Eyeshot writes them to the
        /// DXF tables; only the entities, layers, blocks and units are kept.
        /// </summary>
        public WriteAutodeskParams(IList<Entity> entities, LayerKeyedCollection layers, BlockKeyedCollection blocks,
            object materials, object textStyles, object lineTypes, linearUnitsType linearUnits)
        {
            Entities = entities;
            Layers = layers;
            Blocks = blocks;
            Units = linearUnits;
        }

        public IList<Entity> Entities { get; set; }

        public LayerKeyedCollection Layers { get; set; }

        public BlockKeyedCollection Blocks { get; set; }

        public linearUnitsType Units { get; set; }

        public string Organization { get; set; }

        public string OriginatingSystem { get; set; }

        public string Author { get; set; }

        public attributeReferenceVisibilityType AttributeReferenceVisibilityMode { get; set; }

        public autodeskVersionType Version { get; set; }
    }

    public class WriteAutodesk : WorkUnit
    {
        private readonly WriteAutodeskParams parameters;

        public WriteAutodesk(WriteAutodeskParams parameters, string fileName)
        {
            this.parameters = parameters;
            FilePath = fileName;
        }

        public string FilePath { get; }

        /// <summary>The text shown while writing.</summary>
        public string WritingText { get; set; } = "Writing file...";

        protected override void DoWork()
        {
            var w = new DxfWriter();
            w.Pair(0, "SECTION").Pair(2, "HEADER").Pair(9, "$ACADVER").Pair(1, "AC1009")
                .Pair(9, "$INSUNITS").Pair(70, UnitsCode(parameters.Units)).Pair(0, "ENDSEC");
            w.Pair(0, "SECTION").Pair(2, "TABLES").Pair(0, "TABLE").Pair(2, "LAYER").Pair(70, parameters.Layers?.Count ?? 0);
            foreach (var layer in parameters.Layers ?? new LayerKeyedCollection())
                w.Pair(0, "LAYER").Pair(2, layer.Name).Pair(70, 0).Pair(62, (layer.Visible ? 1 : -1) * DxfColors.ToIndex(layer.Color)).Pair(6, "CONTINUOUS");
            w.Pair(0, "ENDTAB").Pair(0, "ENDSEC");
            w.Pair(0, "SECTION").Pair(2, "BLOCKS");
            foreach (var block in parameters.Blocks ?? new BlockKeyedCollection())
            {
                w.Pair(0, "BLOCK").Pair(8, "0").Pair(2, block.Name).Pair(70, 0).Point(10, Point3D.Origin).Pair(3, block.Name);
                foreach (var entity in block.Entities) w.Entity(entity);
                w.Pair(0, "ENDBLK").Pair(8, "0");
            }
            w.Pair(0, "ENDSEC");
            w.Pair(0, "SECTION").Pair(2, "ENTITIES");
            foreach (var entity in parameters.Entities ?? new List<Entity>()) w.Entity(entity);
            w.Pair(0, "ENDSEC").Pair(0, "EOF");
            File.WriteAllText(FilePath, w.ToString(), Encoding.UTF8);
        }

        private static int UnitsCode(linearUnitsType units) => units switch
        {
            linearUnitsType.Inches => 1,
            linearUnitsType.Feet => 2,
            linearUnitsType.Millimeters => 4,
            linearUnitsType.Centimeters => 5,
            linearUnitsType.Meters => 6,
            _ => 0,
        };
    }

    internal sealed class DxfWriter
    {
        private readonly StringBuilder text = new StringBuilder();

        public DxfWriter Pair(int code, object value)
        {
            text.Append(code.ToString(CultureInfo.InvariantCulture)).Append("\r\n")
                .Append(Convert.ToString(value, CultureInfo.InvariantCulture)).Append("\r\n");
            return this;
        }

        public DxfWriter Point(int code, Point3D p) => Pair(code, p.X).Pair(code + 10, p.Y).Pair(code + 20, p.Z);

        public void Entity(Entity entity)
        {
            void Common(string type)
            {
                Pair(0, type).Pair(8, entity.LayerName ?? "0");
                if (entity.ColorMethod == colorMethodType.byEntity) Pair(62, DxfColors.ToIndex(entity.Color));
            }

            // This stub leaves entities of any other type out of the file without a log entry,
            // while Eyeshot also writes circles, arcs and other curve entities.
            switch (entity)
            {
                case Line line:
                    Common("LINE");
                    Point(10, line.StartPoint).Point(11, line.EndPoint);
                    break;
                case Entities.Point point:
                    Common("POINT");
                    Point(10, point.Position);
                    break;
                case Text t:
                    Common("TEXT");
                    Point(10, t.InsertionPoint).Pair(40, t.Height).Pair(1, t.TextString);
                    break;
                case BlockReference reference:
                    Common("INSERT");
                    Pair(2, reference.BlockName).Point(10, reference.InsertionPoint);
                    // This stub writes only the block name, insertion point and rotation for an
                    // INSERT, while Eyeshot also writes the scale factors (codes 41 and 42).
                    // ReadAutodesk does read them, so a reference scaled by 2 reads back at scale
                    // 1.
                    var x = reference.Transformation.Transform(new Point3D(1, 0, 0)) - reference.InsertionPoint;
                    Pair(50, Math.Atan2(x.Y, x.X) * 180 / Math.PI);
                    break;
                case LinearPath path:
                    Polyline(path.Vertices);
                    break;
                case CompositeCurve curve:
                    Polyline(curve.Vertices);
                    break;
            }

            void Polyline(Point3D[] vertices)
            {
                Common("POLYLINE");
                Pair(66, 1).Point(10, Point3D.Origin).Pair(70, 0);
                foreach (var v in vertices) Pair(0, "VERTEX").Pair(8, entity.LayerName ?? "0").Point(10, v);
                Pair(0, "SEQEND").Pair(8, entity.LayerName ?? "0");
            }
        }

        public override string ToString() => text.ToString();
    }

    internal static class DxfPairs
    {
        public static List<(int Code, string Value)> Read(string fileName)
        {
            var lines = File.ReadAllLines(fileName);
            var pairs = new List<(int, string)>(lines.Length / 2);
            for (var i = 0; i + 1 < lines.Length; i += 2)
                pairs.Add((int.Parse(lines[i].Trim(), CultureInfo.InvariantCulture), lines[i + 1].Trim()));
            return pairs;
        }

        /// <summary>The pairs of the object that starts at index start (up to the next code 0).</summary>
        public static List<(int Code, string Value)> Group(List<(int Code, string Value)> pairs, int start)
        {
            var group = new List<(int, string)>();
            for (var i = start + 1; i < pairs.Count && pairs[i].Code != 0; i++) group.Add(pairs[i]);
            return group;
        }

        public static string Text(List<(int Code, string Value)> data, int code) => data.Where(p => p.Code == code).Select(p => p.Value).FirstOrDefault();

        public static double ParseDouble(string value) => double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);

        public static double Double(List<(int Code, string Value)> data, int code, double fallback)
        {
            var text = Text(data, code);
            return text == null ? fallback : ParseDouble(text);
        }

        public static int Int(List<(int Code, string Value)> data, int code, int fallback)
        {
            var text = Text(data, code);
            return text == null ? fallback : int.Parse(text, CultureInfo.InvariantCulture);
        }

        public static Point3D Point(List<(int Code, string Value)> data, int code) =>
            new Point3D(Double(data, code, 0), Double(data, code + 10, 0), Double(data, code + 20, 0));
    }

    /// <summary>The first AutoCAD colour indexes (ACI 1-9); other colours are written as the nearest of these.</summary>
    internal static class DxfColors
    {
        private static readonly System.Drawing.Color[] palette =
        {
            System.Drawing.Color.Black,
            System.Drawing.Color.FromArgb(255, 0, 0),
            System.Drawing.Color.FromArgb(255, 255, 0),
            System.Drawing.Color.FromArgb(0, 255, 0),
            System.Drawing.Color.FromArgb(0, 255, 255),
            System.Drawing.Color.FromArgb(0, 0, 255),
            System.Drawing.Color.FromArgb(255, 0, 255),
            System.Drawing.Color.FromArgb(255, 255, 255),
            System.Drawing.Color.FromArgb(128, 128, 128),
            System.Drawing.Color.FromArgb(192, 192, 192),
        };

        public static System.Drawing.Color FromIndex(int index) => index > 0 && index < palette.Length ? palette[index] : palette[8];

        public static int ToIndex(System.Drawing.Color color)
        {
            var best = 7;
            var bestDistance = double.MaxValue;
            for (var i = 1; i < palette.Length; i++)
            {
                var p = palette[i];
                double d = (p.R - color.R) * (p.R - color.R) + (p.G - color.G) * (p.G - color.G) + (p.B - color.B) * (p.B - color.B);
                if (d < bestDistance)
                {
                    bestDistance = d;
                    best = i;
                }
            }
            return best;
        }
    }
}
