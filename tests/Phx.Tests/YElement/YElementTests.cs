using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml.Linq;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;

using Phx.Tests.Data;
using Xunit;

namespace Phx.Tests.YElementTests
{
    public class YElementTests
    {
        private enum Side
        {
            Left,
            Right,
        }

        private static YElement SaveAndLoad(YDocument document)
        {
            var stream = new MemoryStream();
            document.Save(stream);
            stream.Position = 0;
            return YDocument.Load(stream).Root;
        }

        private static Dictionary<string, string> AttributesOf(YElement element)
        {
            var attributes = new Dictionary<string, string>();
            foreach (YAttribute attribute in element.Attributes())
            {
                attributes.Add(attribute.Name.LocalName, attribute.Value);
            }

            return attributes;
        }

        [Fact]
        public void ATreeSavedThroughADocumentLoadsBackTheSame()
        {
            var document = new YDocument();
            document.WriteHeader();
            var pattern = new YElement("Pattern");
            document.Root.Add(pattern);
            pattern.SetAttributeValue("v", 2);
            pattern.SetAttributeValue("s0", "a < b & \"c\"");
            var n0 = new YElement("n0");
            pattern.Add(n0);
            // The child is changed after it was added: the handle refers to the element in the tree.
            n0.SetAttributeValue("t0", 7);
            n0.Add(new YElement("pb"));
            pattern.Add(new YElement("n1"));
            pattern.Add(null);
            var text = new YElement("t9");
            text.Value = "line one\nline two";
            pattern.Add(text);

            YElement loaded = SaveAndLoad(document);

            Assert.Equal("Pattern", loaded.Name.LocalName);
            Assert.Equal(2, loaded.VersionAttribute());
            Assert.Equal(new Dictionary<string, string> { ["v"] = "2", ["s0"] = "a < b & \"c\"" }, AttributesOf(loaded));
            var names = new List<string>();
            foreach (YElement child in loaded.Elements())
            {
                names.Add(child.Name.LocalName);
            }

            Assert.Equal(new[] { "n0", "n1", "t9" }, names);
            YElement loadedN0 = loaded.Elements("n0")[0];
            Assert.Equal("7", loadedN0.Attribute("t0").Value);
            Assert.Equal("pb", loadedN0.Elements()[0].Name.LocalName);
            Assert.Equal("line one\nline two", loaded.Elements("t9")[0].Value);
        }

        [Fact]
        public void ARowStateSavedThroughItsDataContractLoadsBack()
        {
            var document = new YDocument();
            var state = new ControlDataSintralFunction(new Key16(42));
            document.Root.Add(state.Save(new FixedVersionSchema(), new YElement("n0")));

            var loaded = new ControlDataSintralFunction();
            Assert.True(loaded.Load(SaveAndLoad(document)));

            Assert.False(loaded.IsAuto);
            Assert.Equal((ushort)42, loaded.Key.Value.Key);
        }

        [Fact]
        public void TypedValuesReadBackThroughTheAttributeIteratorOnAnyCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var document = new YDocument();
                var node = new YElement("n0");
                document.Root.Add(node);
                node.SetAttributeValue(XmlKind.t0, 1.25);
                node.SetAttributeValue(XmlKind.t1, -42);
                node.SetAttributeValue(XmlKind.t2, ulong.MaxValue);
                node.SetAttributeValue(XmlKind.t3, true);
                node.SetAttributeValue(XmlKind.t4, Side.Right);
                node.SetAttributeValue(XmlKind.t5, (short)-7);

                YElement loaded = SaveAndLoad(document);

                var seen = new List<XmlKind>();
                for (XmlKind kind = loaded.AttribIteratorXmlKindFirst(); kind != XmlKind.None; kind = loaded.AttribIteratorXmlKindNext())
                {
                    seen.Add(kind);
                    switch (kind)
                    {
                        case XmlKind.t0:
                            Assert.True(loaded.AttribIteratorValue(out double d));
                            Assert.Equal(1.25, d);
                            break;
                        case XmlKind.t1:
                            Assert.True(loaded.AttribIteratorValue(out int i));
                            Assert.Equal(-42, i);
                            break;
                        case XmlKind.t2:
                            Assert.True(loaded.AttribIteratorValue(out ulong u));
                            Assert.Equal(ulong.MaxValue, u);
                            break;
                        case XmlKind.t3:
                            Assert.True(loaded.AttribIteratorValue(out bool b));
                            Assert.True(b);
                            break;
                        case XmlKind.t4:
                            Assert.True(loaded.AttribIteratorValue(out Side side));
                            Assert.Equal(Side.Right, side);
                            Assert.Equal("t4", loaded.AttribIteratorName);
                            break;
                        case XmlKind.t5:
                            Assert.True(loaded.AttribIteratorValue(out short s));
                            Assert.Equal(-7, s);
                            break;
                    }
                }

                Assert.Equal(new[] { XmlKind.t0, XmlKind.t1, XmlKind.t2, XmlKind.t3, XmlKind.t4, XmlKind.t5 }, seen);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void MissingOrBrokenValuesFallBack()
        {
            YElement node = YElement.Parse("<n0 v=\"x\" t0=\"abc\" t1=\"300\" />");

            // A version that is no integer counts as missing.
            Assert.Equal(YElement.VersionError, node.VersionAttribute());
            Assert.Equal(-1, YElement.Parse("<n0 />").VersionAttribute());
            Assert.Null(node.Attribute("t9"));

            // Without a current attribute, and for values of the wrong type, reading fails with the default.
            Assert.False(node.AttribIteratorValue(out string none));
            Assert.Null(none);
            Assert.Equal(XmlKind.v, node.AttribIteratorXmlKindFirst());
            Assert.Equal(XmlKind.t0, node.AttribIteratorXmlKindNext());
            Assert.False(node.AttribIteratorValue(out int number));
            Assert.Equal(0, number);
            Assert.Equal(XmlKind.t1, node.AttribIteratorXmlKindNext());
            Assert.False(node.AttribIteratorValue(out byte small));
            Assert.True(node.AttribIteratorValue(out short fits));
            Assert.Equal(300, fits);
            Assert.Equal(XmlKind.None, node.AttribIteratorXmlKindNext());

            Assert.Equal(XmlKind.None, node.ElementIteratorXmlKindFirst(out YElement child));
            Assert.Null(child);
            Assert.False(node.HasElements);

            // Only the version attribute: nothing else to save.
            Assert.False(YElement.Parse("<n0 v=\"1\" />").HasElementsOrAttributesExceptV);
            Assert.True(YElement.Parse("<n0 v=\"1\"><pb /></n0>").HasElementsOrAttributesExceptV);

            Assert.False(YElement.TryParseYElement("<n0 v=", out YElement broken));
            Assert.Null(broken);
        }

        [Fact]
        public void TheElementIteratorMovesItsHandleFromChildToChild()
        {
            YElement node = YElement.Parse("<n0><pb a=\"1\" />text<!-- c --><n1 a=\"2\" /><unknownName a=\"3\" /></n0>");

            var kinds = new List<XmlKind>();
            var values = new List<string>();
            XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement child);
            YElement first = child;
            for (; kind != XmlKind.None; kind = node.ElementIteratorXmlKindNext(child))
            {
                kinds.Add(kind);
                values.Add(child.Attribute("a").Value);
            }

            Assert.Equal(XmlKind.pb, kinds[0]);
            Assert.Equal(XmlKind.n1, kinds[1]);
            // A name the enumeration does not hold still has its own kind, which is no end mark.
            Assert.Equal(3, kinds.Count);
            Assert.Equal(new[] { "1", "2", "3" }, values);
            // The same handle was moved on: it now stands on the last child.
            Assert.Same(first, child);
            Assert.Equal("unknownName", child.Name.LocalName);
        }

        [Fact]
        public void KindsAreTheHashesOfTheNamesAndAliasesWriteTheNameTheyStandFor()
        {
            Assert.Equal(17582, (int)XmlKind.v);
            Assert.Equal(2582468, (int)XmlKind.t0);
            Assert.Equal(XmlKind.v, XmlKind.VersionAttribute);

            var node = new YElement("n0");
            node.SetAttributeValue(XmlKind.VersionAttribute, 3);
            node.SetAttributeValue(XmlKind.Attrib_t0, "x");

            Assert.Equal(3, node.VersionAttribute());
            Assert.Equal("x", node.Attribute("t0").Value);
            Assert.Equal(XmlKind.n0, node.XmlKind);
        }

        [Fact]
        public void TheJsonReaderWalksTheTextAnElementHolds()
        {
            YElement table = YElement.Parse("<mdat>{\"McList\":[{\"McID\":5,\"NBWidth\":1.5,\"YcTypes\":[\"a\"]}]}</mdat>");
            var reader = new MachineDbCryptTool.YElementJsonTextReader(table);

            var tokens = new List<string>();
            while (reader.Read())
            {
                tokens.Add(reader.TokenType + "@" + reader.Depth + ":" + Convert.ToString(reader.Value, CultureInfo.InvariantCulture));
            }

            Assert.Equal(
                new[]
                {
                    "StartObject@0:", "PropertyName@1:McList", "StartArray@1:", "StartObject@2:", "PropertyName@3:McID", "Integer@3:5",
                    "PropertyName@3:NBWidth", "Float@3:1.5", "PropertyName@3:YcTypes", "StartArray@3:", "String@4:a", "EndArray@3:",
                    "EndObject@2:", "EndArray@1:", "EndObject@0:",
                },
                tokens);
        }
    }
}
