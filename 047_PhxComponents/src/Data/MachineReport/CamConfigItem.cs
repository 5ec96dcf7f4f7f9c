/*
 * Describes the cam setting of one knitting system on a needle bed and carriage side, and
 * serializes its set of cam functions as needleAction elements. WriteXml and ReadXml use mirror
 * tables that link eleven SysFunction values to element text, so only those functions round-trip
 * and any other value in CamFunctions is left out. SysNum, NeedleBedType and Side are not part of
 * this XML.
 */
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Phx.Components.Data.MachineReport
{
    internal class CamConfigItem : ICamConfigItem
    {
        public IControlDataEnums.KnittingSystem SysNum { get; set; }

        /// <summary>
        /// Needlebed
        /// </summary>
        public IControlDataEnums.NeedleBed NeedleBedType { get; set; }

        /// <summary>
        /// Gets or sets the carriage side
        /// </summary>
        public CarriageDirection Side { get; set; }

        /// <summary>
        /// Must be non-null before WriteXml is called, because WriteXml calls Contains on it.
        /// </summary>
        public IReadOnlyList<SysFunction> CamFunctions { get; set; }

        #region Implementation of ISerializable


        public void WriteXml(XElement parentNode)
        {
            var treeviewText = new Dictionary<SysFunction, string>
                        {
                            {SysFunction.Tuck, "tuck"}, 
                            {SysFunction.Stitch, "stitch"},
                            {SysFunction.ShortTuck, "shortTuck"},
                            {SysFunction.ShortStich, "shortstitch"},
                            {SysFunction.LoopSinking, "loopSinking"},
                            {SysFunction.GiveSplitt, "splitStitch"},
                            {SysFunction.DividedCam, "divStitchCam"},
                            {SysFunction.GiveToFrontNeedleBed, "transferToFront"},
                            {SysFunction.GiveToBackNeedleBed, "transferToRear"},
                            {SysFunction.GiveToAdditionalFrontNeedleBed, "transferToAddFront"},
                            {SysFunction.GiveToAdditionalBackNeedleBed, "transferToAddRear"},
                        };
            // Output follows the enum's value order rather than the order in CamFunctions, and
            // each mapped function is written at most once even if it is listed twice.
            foreach (SysFunction camFunction in System.Enum.GetValues(typeof(SysFunction)))
            {
                if (treeviewText.ContainsKey(camFunction))
                {
                    if (CamFunctions.Contains(camFunction))
                    {
                        parentNode.Add(new XElement("needleAction", treeviewText[camFunction]));
                    }
                }
            }

        }

        /// <summary>
        /// Replaces CamFunctions with a new collection that starts empty. Names are matched
        /// case-sensitively, so "Tuck" is dropped, unknown names are ignored and repeated names are
        /// kept.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            var names = new Dictionary<string, SysFunction>
                        {
                            {"tuck", SysFunction.Tuck }, 
                            {"stitch", SysFunction.Stitch},
                            {"shortTuck", SysFunction.ShortTuck},
                            {"shortstitch", SysFunction.ShortStich},
                            {"loopSinking", SysFunction.LoopSinking},
                            {"splitStitch", SysFunction.GiveSplitt},
                            {"divStitchCam",  SysFunction.DividedCam},
                            {"transferToFront", SysFunction.GiveToFrontNeedleBed},
                            {"transferToRear",  SysFunction.GiveToBackNeedleBed},
                            {"transferToAddFront", SysFunction.GiveToAdditionalFrontNeedleBed},
                            {"transferToAddRear",  SysFunction.GiveToAdditionalBackNeedleBed},
                        };
            List<SysFunction> camFunctionList = new List<SysFunction>();
            // Set before the loop (the collection wraps the list), since the loop returns at the end
            // of the left or right element.
            CamFunctions = new ReadOnlyCollection<SysFunction>(camFunctionList);
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.EndElement:
                        // Reading stops at the end of the enclosing left or right element,
                        // compared case-insensitively; any other end element is passed over.
                        if (string.Compare(reader.Name, "left", System.StringComparison.InvariantCultureIgnoreCase) == 0) return;
                        if (string.Compare(reader.Name, "right", System.StringComparison.InvariantCultureIgnoreCase) == 0) return;
                        break;
                    case XmlNodeType.Element:
                        if (reader.Name == "needleAction")
                        {
                            // Steps onto the element's text node, whose Value holds the action
                            // name.
                            reader.Read();
                            SysFunction camFunction;
                            if (names.TryGetValue(reader.Value, out camFunction))
                            {
                                camFunctionList.Add(camFunction);
                            }
                        }

                        break;
                }
            }
        }

        #endregion
    }
}
