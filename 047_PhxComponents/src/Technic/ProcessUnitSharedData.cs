/*
 * Saves and restores a seven-dimensional table of reference-point offsets for presser feet as an
 * indented XML file. The save method visits every index combination in nested loops. It turns the
 * first five dimensions into nested elements and the sixth into attributes, and packs the two
 * entries of the last dimension into one "before,after;before,after" attribute value. The load
 * method walks the same hierarchy back, mapping each element and attribute name to an index
 * through fixed switch tables and throwing with the element path on any unknown name or malformed
 * value. Both methods depend on the same name-to-index order, so a change to a name list in one
 * must be matched in the other. The public properties hand out the arrays held in the get-only
 * backing properties.
 */
using Phx.Components.Technic.Structures;
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Linq;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitSharedData : IProcessUnitSharedData
    {
        #region IPU Nadel
        /// <summary>
        /// Win32 MessageBox imported through P/Invoke; the window handle is passed as an int, and
        /// the int result is the code of the button the user pressed.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int MessageBox(int hWnd, String text, string caption, uint type);


        // Steuert, ob vor dem RefPoint in den nichtgeschwenkten Zustand verfahren wird in NIC 32
        public int OffsetBeforeRefPointNotSwiveledNic32 { get { return 0; } }

        // Steuert, ob nach dem RefPoint in den nichtgeschwenkten Zustand verfahren wird in NIC 32 (aktuell nicht implementiert)
        public int OffsetAfterRefPointNotSwiveledNic32 { get { return 0; } }

        // Steuert, ob vor dem RefPoint in den geschwenkten Zustand verfahren wird in NIC 32
        public int OffsetBeforeRefPointSwiveledNic32 { get { return 0; } }

        // Steuert, ob nach dem RefPoint in den geschwenkten Zustand verfahren wird in NIC 32
        public int OffsetAfterRefPointSwiveledNic32 { get { return 0; } }

        /// <summary>
        /// Writes the table to sFileName in UTF-8, replacing any existing file. The XmlWriter and
        /// the underlying TextWriter are used side by side: each XmlWriter call is followed by
        /// Flush before raw text goes to tw, so that raw line breaks and spaces land after the XML
        /// already produced instead of ahead of buffered output. The array must span at least
        /// [2,2,3,2,4,4,2], or the indexing throws IndexOutOfRangeException.
        /// </summary>
        void SavePresserFootDistancesArrayToFile(RefPointOffset[,,,,,,] presserFootDistances, string sFileName)
        {
            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
            xmlWriterSettings.Indent = true;
            xmlWriterSettings.IndentChars = "    ";
            xmlWriterSettings.NewLineChars = "\r\n";
            // The false argument truncates an existing file instead of appending to it.
            TextWriter tw = new StreamWriter(sFileName, false, System.Text.Encoding.UTF8);
            XmlWriter myXmlWriter = XmlWriter.Create(tw, xmlWriterSettings);
            myXmlWriter.WriteStartDocument();
            myXmlWriter.WriteStartElement("PresserFootDistances");
            // The position of each name in these arrays is the index it stands for in that
            // dimension, and it must agree with the switch cases in
            // LoadPresserFootDistancesArrayFromFile.
            string[] Systemtakt = new string[] { "Systemabstand_5_0", "Systemabstand_5_2" };
            for (int iTaktNo = 0; iTaktNo < Systemtakt.Length; ++iTaktNo)
            {
                myXmlWriter.WriteStartElement(Systemtakt[iTaktNo]);
                string[] InnereAeussere = new string[] { "Innere_Spuren", "Aeussere_Spuren" };
                for (int iInnereAeusserNo = 0; iInnereAeusserNo < InnereAeussere.Length; ++iInnereAeusserNo)
                {
                    myXmlWriter.WriteStartElement(InnereAeussere[iInnereAeusserNo]);
                    string[] Schlittenrichtung = new string[] { "Schlittenrichtung_undefiniert", "Schlittenrichtung_nach_rechts", "Schlittenrichtung_nach_links" };
                    for (int iSchlittenrichtungNo = 0; iSchlittenrichtungNo < Schlittenrichtung.Length; ++iSchlittenrichtungNo)
                    {
                        myXmlWriter.WriteStartElement(Schlittenrichtung[iSchlittenrichtungNo]);
                        string[] SchussEinstreifer = new string[] { "Schuss_Einstreifer", "Einstrick_Einstreifer" };
                        for (int iSchussEinstreiferNo = 0; iSchussEinstreiferNo < SchussEinstreifer.Length; ++iSchussEinstreiferNo)
                        {
                            myXmlWriter.WriteStartElement(SchussEinstreifer[iSchussEinstreiferNo]);
                            // Labels each block with its full path, for example " ***************
                            // Systemabstand_5_0 / Innere_Spuren / Schlittenrichtung_undefiniert /
                            // Schuss_Einstreifer     ", so a reader of the file can find an entry
                            // without counting nesting levels.
                            myXmlWriter.WriteComment(" ***************       " + Systemtakt[iTaktNo] + " / " + InnereAeussere[iInnereAeusserNo] + " / " + Schlittenrichtung[iSchlittenrichtungNo] + " / "
                                + SchussEinstreifer[iSchussEinstreiferNo] + "     ");
                            myXmlWriter.Flush();
                            // Puts a raw line break after the label comment, so that the comment
                            // sits on its own line.
                            tw.Write("\r\n");
                            tw.Flush();

                            string[] PresserFootDistType = new string[] { "Strickender_Fdf", "Schuss_Fdf", "Abstand_zu_parkenden_Fdf", "Geschwenkter_Fdf" };
                            for (int iPresserFootDistTypeNo = 0; iPresserFootDistTypeNo < PresserFootDistType.Length; ++iPresserFootDistTypeNo)
                            {
                                myXmlWriter.WriteStartElement(PresserFootDistType[iPresserFootDistTypeNo]);
                                myXmlWriter.Flush();
                                // Pads the element name to a common width of 25 so that the
                                // attribute lists of the four distance types line up. For example,
                                // "Strickender_Fdf" has 15 characters and gets 10 spaces.
                                // "Abstand_zu_parkenden_Fdf" has 24 characters, so 25 - 24 = 1 is
                                // not greater than 1 and the else branch also gives 1. Any name of
                                // 24 characters or more gets exactly one space, so the count never
                                // goes negative.
                                tw.Write(new string(' ', 25 - PresserFootDistType[iPresserFootDistTypeNo].Length > 1 ? 25 - PresserFootDistType[iPresserFootDistTypeNo].Length : 1));
                                tw.Flush();
                                string[] MotionType = new string[] { "Strickkurve", "Splitkurve", "Umhaengen", "AbwerfenKulieren" };
                                for (int iMotionTypeNo = 0; iMotionTypeNo < MotionType.Length; ++iMotionTypeNo)
                                {
                                    // Packs the two RefPointOffset entries of the last dimension
                                    // into one value, each number right-aligned to width 3. For
                                    // example, entries {5,10} and {-3,0} give "  5, 10; -3,  0".
                                    // Numbers wider than three characters are written in full, not
                                    // cut.
                                    string s = presserFootDistances[iTaktNo, iInnereAeusserNo, iSchlittenrichtungNo, iSchussEinstreiferNo, iPresserFootDistTypeNo, iMotionTypeNo, 0].beforeRefPointNic32.ToString().PadLeft(3) + ","
                                        + presserFootDistances[iTaktNo, iInnereAeusserNo, iSchlittenrichtungNo, iSchussEinstreiferNo, iPresserFootDistTypeNo, iMotionTypeNo, 0].afterRefPointNic32.ToString().PadLeft(3) + ";"
                                        + presserFootDistances[iTaktNo, iInnereAeusserNo, iSchlittenrichtungNo, iSchussEinstreiferNo, iPresserFootDistTypeNo, iMotionTypeNo, 1].beforeRefPointNic32.ToString().PadLeft(3) + ","
                                        + presserFootDistances[iTaktNo, iInnereAeusserNo, iSchlittenrichtungNo, iSchussEinstreiferNo, iPresserFootDistTypeNo, iMotionTypeNo, 1].afterRefPointNic32.ToString().PadLeft(3);
                                    myXmlWriter.WriteAttributeString(MotionType[iMotionTypeNo], null, s);
                                    myXmlWriter.Flush();
                                    // Separates consecutive attributes with one extra space.
                                    tw.Write(" "); tw.Flush();
                                }
                                myXmlWriter.WriteEndElement();
                            }
                            myXmlWriter.WriteEndElement();
                        }
                        myXmlWriter.WriteEndElement();
                    }
                    myXmlWriter.WriteEndElement();
                }
                myXmlWriter.WriteEndElement();
            }
            myXmlWriter.WriteEndElement();
            // Closing the XmlWriter does not close tw by default, which is why tw is closed
            // separately afterwards.
            myXmlWriter.Close();
            tw.Close();
        }
        /// <summary>
        /// Always allocates a fresh array with fixed bounds [2,2,3,2,4,4,2] and fills it from the
        /// file. Sibling order in the file does not matter, because each name alone decides its
        /// index. Entries with no matching element or attribute keep the array's default value, and
        /// a repeated element or attribute overwrites the earlier one.
        /// </summary>
        void LoadPresserFootDistancesArrayFromFile(out RefPointOffset[,,,,,,] presserFootDistances, string sFileName)
        {
            presserFootDistances = new RefPointOffset[2,2,3,2,4,4,2];
            // FirstNode is the document's first child node. The XML declaration does not count as
            // a node, but a leading comment or processing instruction would make this cast throw
            // InvalidCastException instead of the parse error below.
            XElement myXElement_M0 = (XElement)XDocument.Load(sFileName).FirstNode;

            // The root element must be named PresserFootDistances; anything else stops the load
            // before the array is filled.
            if ((myXElement_M0 == null) || (myXElement_M0.Name.ToString() != "PresserFootDistances"))
            {
                throw new Exception("XML Parse Error at Node_0");
            }
            foreach (XElement innerXElement_L1 in myXElement_M0.Elements()) // Systemabstand_5_0 / Systemabstand_5_2
            {
                // -1 is only a placeholder: every branch of the switch either assigns a valid
                // index or throws, so -1 never reaches the array.
                int iNode1 = -1;
                string sNode1 = innerXElement_L1.Name.ToString();
                switch (sNode1)
                {
                    case "Systemabstand_5_0": iNode1 = 0; break;
                    case "Systemabstand_5_2": iNode1 = 1; break;
                    default:
                        throw new Exception("XML Parse Error at " + innerXElement_L1.Name.ToString());
                }
                foreach (XElement innerXElement_L2 in innerXElement_L1.Elements()) // Innere_Spuren / Aeussere_Spuren
                {
                    int iNode2 = -1;
                    sNode1 = innerXElement_L2.Name.ToString();
                    switch (sNode1)
                    {
                        case "Innere_Spuren": iNode2 = 0; break;
                        case "Aeussere_Spuren": iNode2 = 1; break;
                        default:
                            throw new Exception("XML Parse Error at " + innerXElement_L1.Name.ToString() + "/" + innerXElement_L2.Name.ToString());
                    }
                    foreach (XElement innerXElement_L3 in innerXElement_L2.Elements()) // Schlittenrichtung_undefiniert / Schlittenrichtung_nach_rechts / Schlittenrichtung_nach_links
                    {
                        int iNode3 = -1;
                        sNode1 = innerXElement_L3.Name.ToString();
                        switch (sNode1)
                        {
                            case "Schlittenrichtung_undefiniert": iNode3 = 0; break;
                            case "Schlittenrichtung_nach_rechts": iNode3 = 1; break;
                            case "Schlittenrichtung_nach_links": iNode3 = 2; break;
                            default:
                                throw new Exception("XML Parse Error at " + innerXElement_L1.Name.ToString() + "/" + innerXElement_L2.Name.ToString() + "/" + innerXElement_L3.Name.ToString());
                        }
                        foreach (XElement innerXElement_L4 in innerXElement_L3.Elements()) // Schuss_Einstreifer / Einstrick_Einstreifer
                        {
                            int iNode4 = -1;
                            sNode1 = innerXElement_L4.Name.ToString();
                            switch (sNode1)
                            {
                                case "Schuss_Einstreifer": iNode4 = 0; break;
                                case "Einstrick_Einstreifer": iNode4 = 1; break;
                                default:
                                    throw new Exception("XML Parse Error at " + innerXElement_L1.Name.ToString() + "/" + innerXElement_L2.Name.ToString() + "/" + innerXElement_L3.Name.ToString() + "/" + innerXElement_L4.Name.ToString());
                            }
                            foreach (XElement innerXElement_L5 in innerXElement_L4.Elements()) // Strickender_Fdf / Schuss_Fdf / Abstand_zu_parkenden_Fdf / Geschwenkter_Fdf
                            {
                                int iNode5 = -1;
                                sNode1 = innerXElement_L5.Name.ToString();
                                switch (sNode1)
                                {
                                    case "Strickender_Fdf": iNode5 = 0; break;
                                    case "Schuss_Fdf": iNode5 = 1; break;
                                    case "Abstand_zu_parkenden_Fdf": iNode5 = 2; break;
                                    case "Geschwenkter_Fdf": iNode5 = 3; break;
                                    default:
                                        throw new Exception("XML Parse Error at " + innerXElement_L1.Name.ToString() + "/" + innerXElement_L2.Name.ToString() + "/" + innerXElement_L3.Name.ToString() + "/" + innerXElement_L4.Name.ToString() + "/" + innerXElement_L5.Name.ToString());
                                }
                                // Only attributes are read at this level; child elements or text
                                // inside a distance-type element are ignored.
                                foreach (XAttribute xAttributes in innerXElement_L5.Attributes())
                                {
                                    int iNode6 = -1;
                                    sNode1 = xAttributes.Name.ToString();
                                    switch (sNode1)
                                    {
                                        case "Strickkurve": iNode6 = 0; break;
                                        case "Splitkurve": iNode6 = 1; break;
                                        case "Umhaengen": iNode6 = 2; break;
                                        case "AbwerfenKulieren": iNode6 = 3; break;
                                        default:
                                            throw new Exception("XML Parse Error at " + innerXElement_L1.Name.ToString() + "/" + innerXElement_L2.Name.ToString() + "/" + innerXElement_L3.Name.ToString() + "/" + innerXElement_L4.Name.ToString() + "/" + innerXElement_L5.Name.ToString() + " : " + xAttributes.Name.ToString());
                                    }
                                    // Splits on both separators and drops empty pieces. For
                                    // example, "  5, 10; -3,  0" gives "  5", " 10", " -3", "  0".
                                    // A value like "5,,10;3,0" therefore still yields four pieces.
                                    string[] strValues = xAttributes.Value.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
                                    // Exactly four numbers are required, two for each of the two
                                    // entries of the last dimension.
                                    if (strValues.Length != 4)
                                        throw new Exception("XML Parse Error at " + innerXElement_L1.Name.ToString() + "/" + innerXElement_L2.Name.ToString() + "/" + innerXElement_L3.Name.ToString() + "/" + innerXElement_L4.Name.ToString() + "/" + innerXElement_L5.Name.ToString() + " : " + xAttributes.Name.ToString() + " (value count) ");

                                    int parseValue0, parseValue1, parseValue2, parseValue3;
                                    // A piece that is not an integer, such as "1.5" or an empty
                                    // padded string, makes its flag false and triggers the
                                    // value-content error below.
                                    bool isPresserFootDistanceFull = int.TryParse(strValues[0].Trim(), out parseValue0);
                                    bool isPresserFootDistance = int.TryParse(strValues[1].Trim(), out parseValue1);
                                    bool isPresserFootDistanceType10Full = int.TryParse(strValues[2].Trim(), out parseValue2);
                                    bool isPresserFootDistanceType10Type10 = int.TryParse(strValues[3].Trim(), out parseValue3);
                                    if (!isPresserFootDistanceFull || !isPresserFootDistance || !isPresserFootDistanceType10Full || !isPresserFootDistanceType10Type10)
                                        throw new Exception("XML Parse Error at " + innerXElement_L1.Name.ToString() + "/" + innerXElement_L2.Name.ToString() + "/" + innerXElement_L3.Name.ToString() + "/" + innerXElement_L4.Name.ToString() + "/" + innerXElement_L5.Name.ToString() + " : " + xAttributes.Name.ToString() + " (value content) ");

                                    // The first pair goes to last-dimension index 0 and the second
                                    // to index 1, which reverses the packing done in
                                    // SavePresserFootDistancesArrayToFile.
                                    presserFootDistances[iNode1, iNode2, iNode3, iNode4, iNode5, iNode6, 0] = new RefPointOffset() { beforeRefPointNic32 = parseValue0, afterRefPointNic32 = parseValue1 };
                                    presserFootDistances[iNode1, iNode2, iNode3, iNode4, iNode5, iNode6, 1] = new RefPointOffset() { beforeRefPointNic32 = parseValue2, afterRefPointNic32 = parseValue3 };
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the stored array reference itself, so a caller that writes to its elements
        /// changes the table every other caller sees.
        /// </summary>
        public RefPointOffset[, , , , , ,] PresserFootDistances { get { return PresserFootDistancesFromCode; } }
        public RefPointOffset[, , , , , ,] PresserFootDistancesType10 { get { return PresserFootDistancesType10FromCode; } }
        /// <summary>
        /// Get-only auto properties can only be assigned in a constructor or initializer of this
        /// class; after that the reference stays fixed, though the elements remain writable.
        /// </summary>
        RefPointOffset[, , , , , ,] PresserFootDistancesFromCode { get; }
        RefPointOffset[, , , , , ,] PresserFootDistancesType10FromCode { get; }
        #endregion IPU Nadel
    }
}
