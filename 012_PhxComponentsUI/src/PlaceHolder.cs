/*
 * Defines the placeholders offered for print texts. Each one pairs a PlaceHolderKind with a
 * translation key for its label and produces the bracketed token written for that kind.
 * PlaceHolders builds the fixed list once in its static constructor and yields it in insertion
 * order.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Phx.Components;

namespace Phx.Components.UI
{
    [DebuggerDisplay("{Name}")]
    class PlaceHolder
    {
        /// <summary>
        /// Marks the titled form of a token and is put between the opening bracket and the kind
        /// name.
        /// </summary>
        public const string PrintTitleSign = "@";

        public PlaceHolder(PlaceHolderKind kind, string textId)
        {
            this.Kind = kind;
            this.TextId = textId;
        }

        public PlaceHolderKind Kind { get; }

        public string NameWithTitle => $"[{PrintTitleSign}{this.Kind}]";

        public string Name => $"[{this.Kind}]";

        public string TextId { get; }

        public string Text
        {
            // Looked up through the translation manager on every read, not cached at construction.
            get => Translation.TranslationManager.Translation[this.TextId].ToString();
        }
    }

    static class PlaceHolders
    {
        static readonly List<PlaceHolder> placeHolders;

        /// <summary>
        /// Fifteen entries. The order of the Add calls is the order in which PossibleHolders yields
        /// them.
        /// </summary>
        static PlaceHolders()
        {
            placeHolders = new List<PlaceHolder>();
            placeHolders.Add(new PlaceHolder(PlaceHolderKind.CurrentDate, "PrintingPlaceHolderCurrentDate"));
            placeHolders.Add(new PlaceHolder(PlaceHolderKind.ShapeSize, "ShapeEditorControl_Label_ShapeSize"));
            placeHolders.Add(new PlaceHolder(PlaceHolderKind.PageNumber, "PrintingPlaceHolderPageNumber"));
            placeHolders.Add(new PlaceHolder(PlaceHolderKind.Filename, "PrintingPlaceHolderFilename"));
            placeHolders.Add(new PlaceHolder(PlaceHolderKind.DeliverDate, "ShapeGradingDescription_Label_DueDate"));
            placeHolders.Add(new PlaceHolder(PlaceHolderKind.Season, "ShapeGradingDescription_Label_Season"));
            placeHolders.Add(new PlaceHolder(PlaceHolderKind.StyleNumber, "ShapeGradingDescription_Label_StyleNumber"));
            placeHolders.Add(new PlaceHolder(PlaceHolderKind.CustomerNumber, "ShapeGradingDescription_Label_CustomerNumber"));
            placeHolders.Add(new PlaceHolder(PlaceHolderKind.Customer, "ShapeGradingDescription_Label_Customer"));
            placeHolders.Add(new PlaceHolder(PlaceHolderKind.ArticleDescription, "ShapeGradingDescription_Label_ArticleDescription"));
            placeHolders.Add(new PlaceHolder(PlaceHolderKind.Retailer, "ShapeGradingDescription_Label_Retailer"));
            placeHolders.Add(new PlaceHolder(PlaceHolderKind.Technician, "ShapeGradingDescription_Label_Technician"));
            placeHolders.Add(new PlaceHolder(PlaceHolderKind.Comment, "ShapeGradingDescription_Label_Comment"));
            placeHolders.Add(new PlaceHolder(PlaceHolderKind.LinkingGauge, "ShapeGradingDescription_Label_LinkingGauge"));
            placeHolders.Add(new PlaceHolder(PlaceHolderKind.LinkingMaterial, "ShapeGradingDescription_Label_LinkingMaterial"));
        }

        /// <summary>
        /// Returns the same list on each read, typed as an enumerable.
        /// </summary>
        public static IEnumerable<PlaceHolder> PossibleHolders => placeHolders.AsEnumerable();
    }
}
