#nullable enable

using Phx.Components.Business;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Enums;

namespace Phx.Components.UI.VmControls.Common.Helpers;

// The picks and the table-item and colour attributes of the global status helper, moved here
// (lines kept) from GlobalStatusHelper.cs: the tables build on them, while the rest of that file
// (knitting elements, needle actions) names attribute kinds of another version.
public static partial class GlobalStatusHelper
{
   /// <summary>
   /// Both allows picking both a colour and a knitting element.
   /// </summary>
   public static bool CanPickColor(PickUpType pickUpType)
   {
      return pickUpType == PickUpType.Color || pickUpType == PickUpType.Both;
   }

   public static bool CanPickKnittingElement(PickUpType pickUpType)
   {
      return pickUpType == PickUpType.KnittingElement || pickUpType == PickUpType.Both;
   }

   public static void SetColorToGlobalStatus(ITableItemRefColor? dataItem)
   {
      if (dataItem == null)
      {
         return;
      }

      IGlobalStatus globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
      // The colour is removed before Add, so the new colour replaces any colour set additively
      // before (other version: DrawingAttributeKind.ColorsAct, the active colour).
      globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.Color);
      globalStatus.DrawingAttributes.Add(DrawingAttributeKind.Color, dataItem);
   }

   public static void SetTableItemToGlobalStatus(ITableItemRefBase? tableItem, DrawingAttributeKind? kind = null)
   {
      if (tableItem == null)
      {
         return;
      }
      IGlobalStatus globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
      // With no kind given, the kind is derived from the item's own Kind.
      if (kind == null)
      {
         kind = globalStatus.DrawingAttributes.GetDrawingAttributeKind(tableItem.Kind);
      }
      globalStatus.DrawingAttributes.Add(kind.Value, tableItem);
   }

   public static void SetTableItemToGlobalStatusAdditive(ITableItemRefBase? tableItem, DrawingAttributeKind? kind = null)
   {
      if (tableItem == null)
      {
         return;
      }
      IGlobalStatus globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
      if (kind == null)
      {
         // The item is combined with what is stored under that kind rather than replacing it.
         kind = globalStatus.DrawingAttributes.GetDrawingAttributeKind(tableItem.Kind);
      }
      globalStatus.DrawingAttributes.AddAdditive(kind.Value, tableItem);
   }
}
