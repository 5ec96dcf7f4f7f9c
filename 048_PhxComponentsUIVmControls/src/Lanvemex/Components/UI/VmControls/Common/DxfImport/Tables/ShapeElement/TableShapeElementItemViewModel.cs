/*
 * Row view model for one block of the imported DXF model in the shape element table. The
 * constructor looks up the first BlockReferenceEx entity in the parent's DxfModel that references
 * the block by name. Whether one was found decides visibility, editability and whether the Visible
 * setter has any effect. Name edits write straight to the block, and the import command passes
 * this row to the parent's ImportShapeElement delegate.
 */
using Lanvemex.Foundation.Framework.Models;

using devDept.Eyeshot;
using devDept.Eyeshot.Translators;
using JetBrains.Annotations;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.DxfImport.Tables.ShapeElement
{
    public class TableShapeElementItemViewModel : ViewModelBase
    {
        public TableShapeElementItemViewModel( Block shapeElement , TableShapeElementViewModel parentViewModel , int index )
        {
            this.ParentViewModel = parentViewModel;
            this.ShapeElement = shapeElement;
            this.Index = index;

            // Runs after ParentViewModel and ShapeElement are assigned, since the search reads
            // both; it leaves ShapeElementBlockReference null when no entity references the block.
            this.FindBlockReference();

            this.ImportCommand = new ActionRibbonCommand( this.OnImportCommandExecute , this.OnImportCommandCanExecute )
            {
                LabelTranslationKey = "Tables_ShapeElements_ImportCommand_Label"
            };
        }

        public TableShapeElementViewModel ParentViewModel { get; }
        public Block ShapeElement { get; }

        /// <summary>
        /// Index right-aligned to width 2, e.g. 3 becomes " 3"; wider numbers are not cut.
        /// </summary>
        public string RowHeader => $"{ Index , 2 }";

        [CanBeNull]
        public BlockReferenceEx ShapeElementBlockReference { get; set; }

        public ActionRibbonCommand ImportCommand { get; }
        public int Index { get; }

        public string Name
        {
            get => this.ShapeElement.Name;
            set
            {
                // Writes and notifies only on an actual change.
                if ( Name != value )
                {
                    this.ShapeElement.Name = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public bool Visible
        {
            get
            {
                if ( this.ShapeElementBlockReference != null )
                {
                    return this.ShapeElementBlockReference.Visible;
                }
                // With no reference, the block counts as visible only when it is the model's root
                // block and the table holds exactly one shape element.
                return this.ShapeElement.Name == this.ParentViewModel.DxfImportToolViewModel.DxfModel.Blocks.RootBlockName
                       && this.ParentViewModel.ShapeElements.Count == 1;
            }
            set
            {
                // Without a block reference the setter is ignored and no change is notified.
                if ( Visible != value && this.ShapeElementBlockReference != null )
                {
                    this.ShapeElementBlockReference.Visible = value;

                    if( this.ParentViewModel.DxfImportToolViewModel.ImportViewModel.TableLayerViewModel != null
                        && this.ParentViewModel.DxfImportToolViewModel.ImportViewModel.TableShapeElementViewModel != null)
                    {
                        // Passes the new visibility, a list holding just this row (empty if it is
                        // not in the table's collection) and the layers currently visible in the
                        // layer table to the import view model.
                        var visibleLayer = this.ParentViewModel.DxfImportToolViewModel.ImportViewModel.TableLayerViewModel.LayerItemCollection.Where( m => m.Visible ).ToList();
                        var itemShapeElement = this.ParentViewModel.DxfImportToolViewModel.ImportViewModel.TableShapeElementViewModel.ShapeElementItemCollection.Where( m => m == this ).ToList();
                        this.ParentViewModel.DxfImportToolViewModel.ImportViewModel.SetVisiblityOfLayersOfShapeElements(this.Visible,itemShapeElement, visibleLayer);
                    }

                    // Invalidates the model so the change is redrawn.
                    this.ParentViewModel.DxfImportToolViewModel.DxfModel.Invalidate();
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Only rows that found a block reference can change their visibility.
        /// </summary>
        public bool Editable
        {
            get => this.ShapeElementBlockReference != null;
        }

        public bool CanImport
        {
            // Mirrors the command's CanExecute: true once the parent tool has an
            // ImportShapeElement delegate.
            get => this.OnImportCommandCanExecute( null );
        }

        private void FindBlockReference()
        {
            // The first match wins; later references to the same block are ignored.
            foreach ( var entity in this.ParentViewModel.DxfImportToolViewModel.DxfModel.Entities )
            {
                if ( entity is BlockReferenceEx blockRef && blockRef.BlockName == this.ShapeElement.Name )
                {
                    this.ShapeElementBlockReference = blockRef;
                    return;
                }
            }
        }

        private bool OnImportCommandCanExecute( object obj )
        {
            return this.ParentViewModel.DxfImportToolViewModel.ImportShapeElement != null;
        }

        private void OnImportCommandExecute()
        {
            // Does nothing when the delegate is unset.
            this.ParentViewModel.DxfImportToolViewModel.ImportShapeElement?.Invoke( this );
        }
    }
}
