/*
 * Makes a shape list accept drops of pattern project group descriptors and repository ids as
 * copies while keeping them away from the default drag-and-drop handling, which still serves every
 * other payload. DragOver and Drop share one format test, so a payload shown as droppable is also
 * the one withheld from the default insert.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GongSolutions.Wpf.DragDrop;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.ApplicationService.ClipboardAdaption;
using Phx.Components.UI.CommandLibrary.Commands.Shape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.UI.BasicControls.Commands;
using Phx.Components.ViewModelFactory.PatternProject.ShapeElement;

namespace Phx.Components.UI.VmControls.Shape.ShapeList
{
    public sealed partial class CustomDropHandler : DefaultDropHandler
    {
        private readonly IShapeCollectionViewModel shapeCollectionViewModel;

        public CustomDropHandler(IShapeCollectionViewModel shapeCollectionViewModel)
        {
            this.shapeCollectionViewModel = shapeCollectionViewModel;
        }

        public override void DragOver(IDropInfo dropInfo)
        {
            // Setting Copy and returning skips the base check, so the cursor shows a copy even
            // where the default handler would refuse the item.
            if (IsSpecialFormat(dropInfo))
            {
                dropInfo.Effects = System.Windows.DragDropEffects.Copy;
                return;
            }
            base.DragOver(dropInfo);
        }

        public override void Drop(IDropInfo dropInfo)
        {
            if (IsSpecialFormat(dropInfo))
            {
                // Special payloads never reach the default Drop, so the list is not changed by the
                // default insert logic.
                // HandleSpecialDrop(dropInfo); (declared nowhere; no code shows how a dropped repository shape or group joins the shape collection)
                return;
            }
            base.Drop(dropInfo);
        }

        private static bool IsSpecialFormat(IDropInfo info)
        {
            // Only a concrete DataObject is inspected; a null dropInfo, null Data or another
            // IDataObject type falls through to false and takes the default path.
            if (info?.Data is DataObject dataObject)
            {
                string[] formats = dataObject.GetFormats();
                if (formats != null)
                {
                    // Formats are compared as exact strings, and one match among many is enough,
                    // e.g. formats {Text, RepositoryId} give true.
                    return formats.Any(format => format == "PatternProjectGroupDescriptor" || format == "RepositoryId" || format == "RepositoryIdCollection");
                }
            }
            return false;
        }

        private static List<ShapeInputType> GetShapeInputType(IShapeCollection shapeData)
        {
            List<ShapeInputType> allShapeInputTypes = new List<ShapeInputType>();
            foreach (var size in shapeData.ShapeSizes)
            {
                allShapeInputTypes.AddRange(size.SingleShapes.Select(singleShape => singleShape.ShapeInputType));
            }
            // Distinct keeps the first occurrence of each type, in order of sizes and then shapes,
            // e.g. sizes holding [A, B] and [B, C] yield [A, B, C].
            return allShapeInputTypes.Distinct().ToList();
        }
    }
}
