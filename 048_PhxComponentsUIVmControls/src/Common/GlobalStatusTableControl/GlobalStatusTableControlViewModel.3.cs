using System.Linq;
using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.Vectors;

namespace Phx.Components.UI.VmControls.Common.GlobalStatusTableControl
{
    /// <summary>
    /// ViewModel class for the GlobalStatusTableControl,
    /// provides properties for working with drawing attributes,
    /// </summary>
    public partial class GlobalStatusTableControlViewModel : BindingBase, ICleanup
    {
        /// <summary>
        /// Both checks run independently, so an object implementing both interfaces ends with the
        /// default icon, because that branch runs last.
        /// </summary>
        private void SetItemDetailsDefaultHandler(object gsObj, GlobalStatusDrawingAttributeItemViewModel drawingAttributeItem, IRepositoryDisplayName? vm = null)
        {
            if (gsObj is IDrawingAttributeDelete drawingAttributeDelete)
            {

                drawingAttributeItem.ItemDetails = new GlobalStatusIconResourceKeyAndTooltip()
                {
                    IconResourceKey = "Delete16",
                    ToolTip = Translation["GlobalStatusVisualizer_DeleteValue_Tooltip"].ToString()
                };
                // Clearing Items keeps a delete or default entry from showing child rows.
                drawingAttributeItem.Items = null;
            }

            if (gsObj is IDrawingAttributeDefault drawingAttributeDefault)
            {

                drawingAttributeItem.ItemDetails = new GlobalStatusIconResourceKeyAndTooltip()
                {
                    IconResourceKey = "CdDrawingAttributeDefaultTypeSpecific16",
                    ToolTip = vm?.DisplayName
                };
                drawingAttributeItem.Items = null;
            }

        }

        private void UpdateFormDrawingAttributeItem(IDrawingAttributeFormNeedleData? drawingAttributeFormNeedleData)
        {
            if (drawingAttributeFormNeedleData == null)
            {
                return;
            }
            var shapeFlags = Phx.DependencyInjectionFactory.GetInstance<IFactory>().GetShapeFlagViewModel()!;
            if (shapeFlags == null)
            {
                return;
            }

            
            // Drop every earlier form-needle row first so repeated updates replace the entries
            // rather than append duplicates; a null data object returns before this and leaves the
            // old rows in place.
            GlobalStatusDrawingAttributes.Where(item => item.DrawingAttributeKind == DrawingAttributeKind.ShapeAttribute).ToList().ForEach(a => GlobalStatusDrawingAttributes.Remove(a));


            var globalStatusIconResourceKeyAndTooltip = new GlobalStatusIconResourceKeyAndTooltip()
            {
                ToolTip = Translation["ShapeAttributeSymbols_ToolWindowTitle"].ToString(),
                IconResourceKey = "ShowBigShapeSymbols16_White"
            };
            // other version: the module and flag rows read the form flag layout of another version (FormFlags.All_SettingTypes, MachineShown_*, Ear_*); this version's FormFlags has none of them.
            // var knittingElementBaseData = drawingAttributeFormNeedleData.ModuleRegionHost?.Module;
            // // Split the flag word in two: the bits inside All_SettingTypes pick the shape symbol
            // // brush, and all remaining bits are listed one by one below.
            // var shapeTypeFormFlags = (FormFlags)((uint)drawingAttributeFormNeedleData.FormFlags & (uint)(FormFlags.All_SettingTypes));
            // // The uint casts let the bitwise complement apply to the flag value; formFlags never
            // // shares a bit with shapeTypeFormFlags.
            // var formFlags = (FormFlags)((uint)drawingAttributeFormNeedleData.FormFlags & (uint)~(FormFlags.All_SettingTypes));


            // if (knittingElementBaseData != null)
            // {
                // var item = CreateAndAddDrawingAttributeItemViewModel(DrawingAttributeKind.ShapeAttribute);

                // item.ItemHeader = globalStatusIconResourceKeyAndTooltip;
                // // Symbol flags are passed as zero here; only the setting type bits and the module
                // // colour vary the brush.
                // var brush = Phx.DependencyInjectionFactory.GetInstance<IKnitVectorCache2>().GetShapeSymbolBrush(
                    // moduleType: knittingElementBaseData.ModuleType,
                    // flags: 0,
                    // settingsFlags: shapeTypeFormFlags,
                    // color: knittingElementBaseData.MetaData.Color
                    // );
                // item.ItemDetails = brush;
                // // This overwrites the icon header set just above; local attached modules are
                // // looked up by Key, all others by Id.
                // item.ItemHeader = knittingElementBaseData.IsLocalAndAttached ?
                    // PatternProjectDataViewModel!.RepositoryCollectionViewModel!.GetKnittingActionItemViewModel(knittingElementBaseData.Key!) :
                    // PatternProjectDataViewModel!.RepositoryCollectionViewModel!.GetKnittingActionItemViewModel(knittingElementBaseData.Id!);
                // item.IsDelete = drawingAttributeFormNeedleData.DoDelete;
            // }



            // if (formFlags != 0)
            // {
                // // Only the flags in this list get a row, checked in this order; set bits outside
                // // All_SettingTypes that are not listed are never shown.
                // foreach (FormFlags eachFormFlags in new FormFlags[]{
                    // FormFlags.MachineShown_1x1,
                    // FormFlags.MachineShown_2x2,
                    // FormFlags.MachineShown_4x4,
                    // FormFlags.MachineShown_6x6,
                    // FormFlags.MachineShown_8x8,
                    // FormFlags.MachineShownToolTip,
                    // FormFlags.Platinenprellung,
                    // FormFlags.Needle_Enabled_BufferRight,
                    // FormFlags.Needle_Enabled_BufferLeft,
                    // FormFlags.Ear_FixingPoint,
                    // FormFlags.Ear_Reservation,
                // })
                // {
                    // // A flag counts only when all of its bits are set, which matters if a listed
                    // // value spans several bits.
                    // if ((formFlags & eachFormFlags) == eachFormFlags)
                    // {
                        // var item = CreateAndAddDrawingAttributeItemViewModel(DrawingAttributeKind.ShapeAttribute);

                        // item.ItemHeader = globalStatusIconResourceKeyAndTooltip;
                        // // FirstOrDefault leaves ItemDetails null when the shape flag list has no
                        // // entry for this flag.
                        // var formFlagItem = shapeFlags.Items.FirstOrDefault(a => a.Value.Equals(eachFormFlags));
                        // item.ItemDetails = formFlagItem;
                        // item.IsDelete = drawingAttributeFormNeedleData.DoDelete;
                    // }
                // }
            // }


            // A delete request adds one more row for FormFlags.None, even when no module and no
            // flag rows were added.
            if (drawingAttributeFormNeedleData.DoDelete)
            {
                var item = CreateAndAddDrawingAttributeItemViewModel(DrawingAttributeKind.ShapeAttribute);

                item.ItemHeader = globalStatusIconResourceKeyAndTooltip;
                var formFlagItem = shapeFlags.Items.FirstOrDefault(a => a.Value.Equals(FormFlags.None));
                item.ItemDetails = formFlagItem;
            }
        }
    }
}
