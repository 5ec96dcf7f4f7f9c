/*
 * Holds the contents of an XML setup file as named groups of elements, and answers lookups by
 * building element names from numeric or string arguments. A caller constructs it with the carrier
 * layout and then calls Load. Load rebuilds an empty group table through InitSetupData and hands
 * each child element of the root to the group registered under that element's name. The
 * Get...Element methods are useful only after Load has run; before it the table is empty and every
 * one of them returns null. Name lists built in the constructor turn carrier indexes into the name
 * suffixes that several lookups need.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using System.Diagnostics;
using SetupAccess.SetupData;
using SetupAccess.SetupGroup;

namespace SetupAccess
{
    public class Setup
    {
        /// <summary>
        /// Maps each group's XML element name, such as "_WMF-DATA_", to the object that parses and
        /// stores that group. It is filled only by InitSetupData, so it stays empty until the first
        /// Load.
        /// </summary>
        private Dictionary<string, SetupGroupBase> setupGroups = new(); 
        /// <summary>
        /// Names for carrier indexes, used by GetYarnCarrierName. The constructor picks the A/B
        /// list when ycPerTrack is 2 and the A–D list for any other value.
        /// </summary>
        private List<string>? ycNames;
        /// <summary>
        /// Fixed 32-entry A/B name list, indexed by GetYC2Element and GetFdf.
        /// </summary>
        private List<string>? ycNamesADF;
        /// <summary>
        /// Fixed 32-entry A–D name list, indexed by GetYCElement and GetFdf.
        /// </summary>
        private List<string>? ycNamesCMS;
        private List<string>? ycNamesTandem;
        /// <summary>
        /// Carrier layout passed to the constructor. GetYarnCarrierName multiplies the two values
        /// to bound the valid indexes.
        /// </summary>
        private int ycTracks;
        private int ycPerTrack;

        /// <summary>
        /// Every name list is assigned here, so later lookups never index a null list. Only ycNames
        /// depends on the arguments.
        /// </summary>
        public Setup(int ycTracks, int ycPerTrack)
        {
            this.ycTracks = ycTracks;
            this.ycPerTrack = ycPerTrack;

            // The choice changes index meaning: index 5 maps to "3B" with 2 per track, but to "2B"
            // with any other value.
            if (this.ycPerTrack == 2)
            {
                ycNames = new List<string>
                {
                    "1A", "1B", "2A", "2B", "3A", "3B", "4A", "4B",
                    "5A", "5B", "6A", "6B", "7A", "7B", "8A", "8B",
                    "9A", "9B", "10A", "10B", "11A", "11B", "12A", "12B",
                    "13A", "13B", "14A", "14B", "15A", "15B", "16A", "16B"
                };
            }
            else
            {
                ycNames = new List<string>
                {
                    "1A", "1B", "1C", "1D", "2A", "2B", "2C", "2D",
                    "3A", "3B", "3C", "3D", "4A", "4B", "4C", "4D",
                    "5A", "5B", "5C", "5D", "6A", "6B", "6C", "6D",
                    "7A", "7B", "7C", "7D", "8A", "8B", "8C", "8D"
                };
            }

            ycNamesADF = new List<string>
            {
                "1A", "1B", "2A", "2B", "3A", "3B", "4A", "4B",
                "5A", "5B", "6A", "6B", "7A", "7B", "8A", "8B",
                "9A", "9B", "10A", "10B", "11A", "11B", "12A", "12B",
                "13A", "13B", "14A", "14B", "15A", "15B", "16A", "16B"
            };

            ycNamesCMS = new List<string>
            {
                "1A", "1B", "1C", "1D", "2A", "2B", "2C", "2D",
                "3A", "3B", "3C", "3D", "4A", "4B", "4C", "4D",
                "5A", "5B", "5C", "5D", "6A", "6B", "6C", "6D",
                "7A", "7B", "7C", "7D", "8A", "8B", "8C", "8D"
            };

            ycNamesTandem = new List<string>
            {
                "1AL", "1BL", "1CL", "1DL", "2AL", "2BL", "2CL", "2DL",
                "3AL", "3BL", "3CL", "3DL", "4AL", "4BL", "4CL", "4DL",
                "5AL", "5BL", "5CL", "5DL", "6AL", "6BL", "6CL", "6DL",
                "7AL", "7BL", "7CL", "7DL", "8AL", "8BL", "8CL", "8DL",
                "1AR", "1BR", "1CR", "1DR", "2AR", "2BR", "2CR", "2DR",
                "3AR", "3BR", "3CR", "3DR", "4AR", "4BR", "4CR", "4DR",
                "5AR", "5BR", "5CR", "5DR", "6AR", "6BR", "6CR", "6DR",
                "7AR", "7BR", "7CR", "7DR", "8AR", "8BR", "8CR", "8DR"
            };
        }

        public bool Load(string filePath)
        {
            // The group table is rebuilt before anything else. A second Load therefore never mixes
            // in data from an earlier file, and even a load that fails, including one with a
            // missing file, discards the previous contents.
            this.InitSetupData();

            Trace.WriteLine("Setup-Info: Loading setupfile " + filePath);
            if (!File.Exists(filePath))
            {
                Trace.WriteLine("Setup-Error: File not found");
                return false;
            }

            try
            {
                // XDocument.Load throws on unreadable or malformed XML, and the catch below turns
                // that into a false result.
                XElement mcSetup = XDocument.Load(filePath).Root!;
                // Stays 0 when the attribute is absent, which the range check below rejects, so a
                // file without FileVersion does not load.
                int fileVersion = 0;

                // Only a present attribute whose text is not an integer takes this branch.
                if (mcSetup.Attribute("FileVersion") != null &&
                    !int.TryParse(mcSetup.Attribute("FileVersion")!.Value, out fileVersion))
                {
                    Trace.WriteLine("Setup-Error: Fileversion missing");
                    return false;
                }

                // Accepts versions 1 to 3 only. The version is not consulted again after this
                // check.
                if (fileVersion < 1 || fileVersion > 3)
                {
                     Trace.WriteLine("Setup-Error: Invalid Fileversion");
                     return false;
                }

                IEnumerable<XElement?> xmlGroup = mcSetup.Elements().Select(elem => (XElement?)elem);

                // Each direct child of the root is one group, and groups are handled in file
                // order. If a group name appears twice, the later element is passed to Load last.
                foreach (var item in xmlGroup)
                {
                    switch (item!.Name.LocalName)
                    {
                        // Elements under this name are routed to the left-side YLC group through
                        // LoadOld. InitSetupData always registers that key, so after it runs the
                        // warning branch is not reached.
                        case "_YLCLEFT-DATA_":
                            if (this.setupGroups.ContainsKey("_YLCLEFTYC-DATA_"))
                            {
                                (this.setupGroups["_YLCLEFTYC-DATA_"] as YLCGroup)!.LoadOld(item);
                            }
                            else
                            {
                                Trace.WriteLine("Setup-Warning: Unknown group: " + item.Name.LocalName);
                            }
                            break;
                        // Same routing for the right side, into the "_YLCRIGHTYC-DATA_" group.
                        case "_YLCRIGHT-DATA_":
                            if (this.setupGroups.ContainsKey("_YLCRIGHTYC-DATA_"))
                            {
                                (this.setupGroups["_YLCRIGHTYC-DATA_"] as YLCGroup)!.LoadOld(item);
                            }
                            else
                            {
                                Trace.WriteLine("Setup-Warning: Unknown group: " + item.Name.LocalName);
                            }
                            break;
                        // These group names are recognized but ignored. They are dropped without a
                        // warning, unlike names that reach the default branch.
                        case "_YLC3-DATA_":
                        case "_YLC5-DATA_":
                        case "_YLCMODE-DATA_":
                        case "_YLC5COR-DATA_":
                        case "_COMMENT-DATA_":
                        case "_YLC5REGWIDTH-DATA_":
                        case "_YLCRIGHTYARN-DATA_":
                        case "_YLCCOMMON-DATA_":
                        case "_YLCOPDATA-DATA_":
                        case "_YLCOPMODE-DATA_":
                        case "_YLCLEFTCOR-DATA_":
                        case "_YLCRIGHTCOR-DATA_":
                        case "_YLCLEFTYARN-DATA_":
                        case "_YLCNPC-DATA_":
                        case "_MC1-DATA_":
                        case "_MC2-DATA_":
                            break;
                        // Any other name is loaded by the group registered under exactly that
                        // name. Names with no registered group are traced and skipped, and the
                        // loop goes on with the next element.
                        default:
                            if (this.setupGroups.ContainsKey(item.Name.LocalName))
                            {
                                this.setupGroups[item.Name.LocalName].Load(item);
                            }
                            else
                            {
                                Trace.WriteLine("Setup-Warning: Unknown group: " + item.Name.LocalName);
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from parsing or from a group's Load ends the whole load with
                // false. Examples are a missing attribute or a number that does not parse. Groups
                // loaded before the failure keep their items.
                Trace.WriteLine("Setup-Error: " + ex.Message);
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Menu 3 looks up the element named "WMF3" in the "_WMF-DATA_" group; the WpF and WBF
        /// getters below follow the same pattern. The as-cast yields null when the matching element
        /// has another type.
        /// </summary>
        public WMFElement? GetWMFElement(int wmfMenue)
        {
            return this.GetSetupElement("_WMF-DATA_", "WMF" + wmfMenue) as WMFElement;
        }
        
        public WpFElement? GetWpFElement(int wpfMenue)
        {
            return this.GetSetupElement("_WpF-DATA_", "WpF" + wpfMenue) as WpFElement;
        }

        public WBFElement? GetWBFElement(int wbfMenue)
        {
            return this.GetSetupElement("_WBF-DATA_", "WBF" + wbfMenue) as WBFElement;
        }
        
        /// <summary>
        /// Uses the element name exactly as given, with no prefix added.
        /// </summary>
        public WMElement? GetWMElement(string elementName)
        {
            return this.GetSetupElement("_WM-DATA_", elementName) as WMElement;
        }

        /// <summary>
        /// Number 0 selects the unprefixed form: (0, 2) looks up "YD-YD2", while (1, 2) looks up
        /// "YDI1-YD2".
        /// </summary>
        public YDElement? GetYDElement(int ydNumber, int railNumber)
        {
            if (ydNumber == 0)
            {
                return this.GetSetupElement("_YDI-DATA_", "YD-YD" + railNumber) as YDElement;
            }

            return this.GetSetupElement("_YDI-DATA_", "YDI" + ydNumber + "-YD" + railNumber) as YDElement;
        }

        /// <summary>
        /// fdfIndex always picks from the A–D list, whatever the constructor's layout. For example,
        /// (2, 5) takes "2B" and looks up "YCI2-Y2B", and (0, 5) looks up "YC-Y2B".
        /// </summary>
        public YCElement? GetYCElement(int ycNumber, int fdfIndex)
        {
            // Returns null for an out-of-range index before the list is indexed, since indexing
            // would throw.
            if (fdfIndex < 0 || fdfIndex >= this.ycNamesCMS!.Count)
            {
                return null;
            }

            if (ycNumber == 0)
            {
                return this.GetSetupElement("_YCI-DATA_", "YC-Y" + this.ycNamesCMS[fdfIndex]) as YCElement;
            }

            return this.GetSetupElement("_YCI-DATA_", "YCI" + ycNumber + "-Y" + this.ycNamesCMS[fdfIndex]) as YCElement;
        }

        /// <summary>
        /// Same scheme on the A/B list and the "_YCI2-DATA_" group, with a "_2" marker. For
        /// example, (0, 3) takes "2B" and looks up "YC_2-Y2B".
        /// </summary>
        public YCElement? GetYC2Element(int ycNumber, int fdfIndex)
        {
            if (fdfIndex < 0 || fdfIndex >= this.ycNamesADF!.Count)
            {
                return null;
            }

            if (ycNumber == 0)
            {
                return this.GetSetupElement("_YCI2-DATA_", "YC_2-Y" + this.ycNamesADF[fdfIndex]) as YCElement;
            }

            return this.GetSetupElement("_YCI2-DATA_", "YCI" + ycNumber + "_2-Y" + this.ycNamesADF[fdfIndex]) as YCElement;
        }

        /// <summary>
        /// Turns a carrier index into its layout-dependent name and looks up "Y-" plus that name.
        /// With 2 per track, index 5 gives "Y-3B".
        /// </summary>
        public YUElement? GetYUElement(int ycIndex)
        {
            var name = this.GetYarnCarrierName(ycIndex);
            return this.GetSetupElement("_YU-DATA_", "Y-" + name) as YUElement;
        }

        public YPIElement? GetYPIElement(int ypiNumber)
        {
            return this.GetSetupElement("_YPI-DATA_", "YPI" + ypiNumber) as YPIElement;
        }

        /// <summary>
        /// Same index-to-name step as GetYUElement, with a "YW-" prefix.
        /// </summary>
        public YWElement? GetYWElement(int ycIndex)
        {
            var name = this.GetYarnCarrierName(ycIndex);
            return this.GetSetupElement("_YW-DATA_", "YW-" + name) as YWElement;
        }

        /// <summary>
        /// This getter and the three after it all return NPElement, but each reads a separate group
        /// filled by its own NPGroup instance.
        /// </summary>
        public NPElement? GetNPKElement()
        {
            return this.GetSetupElement("_NPK-DATA_", "NPK") as NPElement;
        }

        public NPElement? GetNPElement(int npNum)
        {
            return this.GetSetupElement("_NP-DATA_", "NP" + npNum) as NPElement;
        }

        public NPElement? GetNPSElement(int npsNum)
        {
            return this.GetSetupElement("_NPS-DATA_", "NPS" + npsNum) as NPElement;
        }

        public NPElement? GetPNPElement(int pnpNum)
        {
            return this.GetSetupElement("_PNP-DATA_", "PNP" + pnpNum) as NPElement;
        }

        public NPRElement? GetNPRElement()
        {
            return this.GetSetupElement("_NPR-DATA_", "NPR") as NPRElement;
        }

        /// <summary>
        /// Searches "_MSEC-DATA_" first and falls back to "_MSECIND-DATA_" only when nothing
        /// matches there. A name present in both groups therefore resolves to the first one.
        /// </summary>
        public MSECElement? GetMSECElement(string msecName)
        {
            var msecElement = this.GetSetupElement("_MSEC-DATA_", msecName) as MSECElement;
            if (msecElement == null)
            {
                msecElement = this.GetSetupElement("_MSECIND-DATA_", msecName) as MSECElement;
            }
            return msecElement;
        }

        public MSECKElement? GetMSECKElement()
        {
            return this.GetSetupElement("_MSECK-DATA_", "MSECK") as MSECKElement;
        }

        public RSElement? GetRSElement(int rsNum)
        {
            return this.GetSetupElement("_RS-DATA_", "RS" + rsNum) as RSElement;
        }

        /// <summary>
        /// Wheels 1 to 8 come from the right-side group. Every other number, including 0 and
        /// negatives, comes from the left-side group. The element name is "Wheel" plus the number
        /// in both cases.
        /// </summary>
        public YLCElement? GetYLCElement(int wheelNumber)
        {
            if (wheelNumber >= 1 && wheelNumber <= 8)
            {
                return this.GetSetupElement("_YLCRIGHTYC-DATA_", "Wheel" + wheelNumber) as YLCElement;
            }
            else
            {
                return this.GetSetupElement("_YLCLEFTYC-DATA_", "Wheel" + wheelNumber) as YLCElement;
            }
        }

        public VCIElement? GetVCIElement(int vciMenu)
        {
            return this.GetSetupElement("_VCI-DATA_", "VCI" + vciMenu) as VCIElement;
        }

        public SFYGAElement? GetSFYGAElement(string fdfName)
        {
            return this.GetSetupElement("_SFYGA-DATA_", "SFYGA-" + fdfName) as SFYGAElement;
        }

        public SFOINITElement? GetSFOINITElement(int sfoinitNum)
        {
            return this.GetSetupElement("_SFOINIT-DATA_", "SFOINIT-" + sfoinitNum) as SFOINITElement;
        }

        /// <summary>
        /// Builds two-part names such as "SFOI3-2" from (3, 2), the form SFOIGroup requires when
        /// loading.
        /// </summary>
        public SFOIElement? GetSFOIElement(int sfoiNum, int group)
        {
            return this.GetSetupElement("_SFOI-DATA_", "SFOI" + sfoiNum + "-" + group) as SFOIElement;
        }

        public ESCIElement? GetESCIElement(int esciNum)
        {
            return this.GetSetupElement("_ESCI-DATA_", "ESCI" + esciNum) as ESCIElement;
        }

        /// <summary>
        /// Returns the carrier name for an index, or an empty string when none applies. With
        /// ycPerTrack 2 the A/B list is used whether or not isTandem is set. With any other value,
        /// a non-tandem call uses the A–D list and a tandem call gets the empty string.
        /// </summary>
        public string GetFdf(int index, bool isTandem, int ycTracks, int ycPerTrack)
        {
            var fdf = string.Empty;

            if (ycPerTrack == 2)
            {
                if (index >= 0 && index < this.ycNamesADF!.Count)
                {
                    fdf = this.ycNamesADF[index];
                }
            }
            else if (!isTandem)
            {
                if (index >= 0 && index < this.ycNamesCMS!.Count)
                {
                    fdf = this.ycNamesCMS[index];
                }
            }

            return fdf;
        }

        /// <summary>
        /// Registers a fresh, empty object for each group name. Each getter depends on its key
        /// being registered here, and Load's default branch can only load names listed here. Names
        /// that share a class get separate instances, so their items never mix.
        /// </summary>
        private void InitSetupData()
        {
            this.setupGroups.Clear();

            this.setupGroups.Add("_WMF-DATA_", new WMFGroup());
            this.setupGroups.Add("_WpF-DATA_", new WpFGroup());
            this.setupGroups.Add("_WBF-DATA_", new WBFGroup());
            this.setupGroups.Add("_WM-DATA_", new WMGroup());
            this.setupGroups.Add("_YDI-DATA_", new YDGroup());
            this.setupGroups.Add("_YCI-DATA_", new YCGroup());
            this.setupGroups.Add("_YCI2-DATA_", new YC2Group());
            this.setupGroups.Add("_YU-DATA_", new YUGroup());
            this.setupGroups.Add("_YPI-DATA_", new YPIGroup());
            this.setupGroups.Add("_YW-DATA_", new YWGroup());
            this.setupGroups.Add("_NPK-DATA_", new NPGroup());
            this.setupGroups.Add("_NP-DATA_", new NPGroup());
            this.setupGroups.Add("_NPS-DATA_", new NPGroup());
            this.setupGroups.Add("_PNP-DATA_", new NPGroup());
            this.setupGroups.Add("_NPR-DATA_", new NPRGroup());
            this.setupGroups.Add("_MSEC-DATA_", new MSECGroup());
            this.setupGroups.Add("_MSECIND-DATA_", new MSECGroup());
            this.setupGroups.Add("_MSECK-DATA_", new MSECKGroup());
            this.setupGroups.Add("_RS-DATA_", new RSGroup());
            this.setupGroups.Add("_YLCLEFTYC-DATA_", new YLCGroup());
            this.setupGroups.Add("_YLCRIGHTYC-DATA_", new YLCGroup());
            this.setupGroups.Add("_VCI-DATA_", new VCIGroup());
            this.setupGroups.Add("_SFYGA-DATA_", new SFYGAGroup());
            this.setupGroups.Add("_SFOINIT-DATA_", new SFOINITGroup());
            this.setupGroups.Add("_SFOI-DATA_", new SFOIGroup());
            this.setupGroups.Add("_ESCI-DATA_", new ESCIGroup());
        }

        /// <summary>
        /// Linear search for the first element with exactly this name in the named group. Returns
        /// null if the group is not registered or no element matches. If one group holds duplicate
        /// names, the one loaded first wins.
        /// </summary>
        private SetupElementBase? GetSetupElement(string group, string name)
        {
            if (!this.setupGroups.ContainsKey(group))
            {
                return null;
            }

            var element = this.setupGroups[group].Items.FirstOrDefault(x => x.Name == name);
            if (element == null)
            {
                return null;
            }

            return element;
        }

        /// <summary>
        /// Maps a carrier index to its name in the list chosen by the constructor. The layout must
        /// be non-empty and fit the 32-name list: at most 16 tracks, 4 per track and 32 in total.
        /// The index must also lie below tracks times per-track, otherwise an empty string is
        /// returned. For example, 8 tracks with 4 per track allow indexes 0 to 31, and index 5
        /// yields "2B".
        /// </summary>
        private string GetYarnCarrierName(int ycIndex)
        {
            var totalYCs = this.ycTracks * this.ycPerTrack;
            if (totalYCs == 0 || totalYCs > 32 || this.ycTracks > 16 || this.ycPerTrack > 4 || ycIndex < 0 || ycIndex >= totalYCs)
            {
                return string.Empty;
            }

            // The guard keeps ycIndex below totalYCs, which is at most 32, so the index stays
            // inside the 32-entry list.
            return this.ycNames![ycIndex];
        }
    }
}
