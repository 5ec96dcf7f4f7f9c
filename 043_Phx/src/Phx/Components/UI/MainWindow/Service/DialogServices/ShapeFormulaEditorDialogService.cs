/*
 * Keeps at most one non-modal formula editor per formula view model and one per dimensioning view
 * model, each tracked in its own dictionary. Opening a key that already has a dialog activates
 * that dialog and returns it. Otherwise a dialog is resolved from the dependency injection
 * factory, initialised, hooked to the shared Closed handler, shown over the main window and
 * recorded. The formula view model's IsFormulaEditorOpen flag links the two maps. Closing goes
 * through the dialog's Close, and the Closed handler removes the entry and clears the flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Dialogs.Shape.ShapeFormulaEditor;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;
using static Phx.DependencyInjectionFactory;


namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    public class ShapeFormulaEditorDialogService : IShapeFormulaEditorDialogService
    {
        /// <summary>
        /// Maps each formula view model to its open editor; entries are added in OpenDialog and
        /// removed only by the Closed handler.
        /// </summary>
        internal Dictionary<ITableItemFormulaViewModel, IShapeFormulaEditorDialog> FormulaShapeFormulaEditorDialogs { get; } = new Dictionary<ITableItemFormulaViewModel, IShapeFormulaEditorDialog>();

        /// <summary>
        /// Dictionary reference Dimensioning(key)->ShapeFormulaEditorDialog(value)
        /// </summary>
        internal Dictionary<ITableItemDimensioningViewModel, IShapeFormulaEditorDialog> DimensioningShapeFormulaEditorDialogs { get; } = new Dictionary<ITableItemDimensioningViewModel, IShapeFormulaEditorDialog>();

        public IShapeFormulaEditorDialog OpenDialog(ITableItemFormulaViewModel tableItemFormulaViewModel)
        {
            if (FormulaShapeFormulaEditorDialogs.ContainsKey(tableItemFormulaViewModel))
            {
                FormulaShapeFormulaEditorDialogs[tableItemFormulaViewModel].Activate();
                return FormulaShapeFormulaEditorDialogs[tableItemFormulaViewModel];
            }

            var shapeFormulaEditorDialog = GetInstance<IShapeFormulaEditorDialog>();
            // The flag is set before the dialog is shown, so a dimensioning item that depends on
            // this formula is routed to this editor instead of opening a second one.
            tableItemFormulaViewModel.IsFormulaEditorOpen = true;
            shapeFormulaEditorDialog.Init(tableItemFormulaViewModel);
            shapeFormulaEditorDialog.Closed += OnShapeFormulaEditorDialogClosed;
            // The true argument sits in the position where SingleDialogServiceBase passes its
            // OpenByMousePosition value.
            shapeFormulaEditorDialog.DoNonModal(Application.Current.MainWindow, true);
            // The ContainsKey check above guarantees the key is absent, so Add cannot hit a
            // duplicate here.
            FormulaShapeFormulaEditorDialogs.Add(tableItemFormulaViewModel, shapeFormulaEditorDialog);
            return shapeFormulaEditorDialog;
        }

        public IShapeFormulaEditorDialog OpenDialog(ITableItemDimensioningViewModel tableItemDimensioningViewModel)
        {
            if (DimensioningShapeFormulaEditorDialogs.ContainsKey(tableItemDimensioningViewModel))
            {
                DimensioningShapeFormulaEditorDialogs[tableItemDimensioningViewModel].Activate();
                return DimensioningShapeFormulaEditorDialogs[tableItemDimensioningViewModel];
            }

            // A dimensioning item that does not depend on a formula, or whose FormulaViewModel is
            // null, gets no dialog, and the method returns null.
            if (tableItemDimensioningViewModel.IsDependentOnFormula)
            {
                var formulaVm = tableItemDimensioningViewModel.FormulaViewModel;

                if (formulaVm != null)
                {
                    // A new editor is created only while no editor is flagged open for the
                    // formula; it is stored under the dimensioning key but sets the formula's
                    // flag.
                    if (!formulaVm.IsFormulaEditorOpen)
                    {
                        var shapeFormulaEditorDialog = GetInstance<IShapeFormulaEditorDialog>();
                        formulaVm.IsFormulaEditorOpen = true;
                        shapeFormulaEditorDialog.Init(tableItemDimensioningViewModel);
                        shapeFormulaEditorDialog.Closed += OnShapeFormulaEditorDialogClosed;
                        shapeFormulaEditorDialog.DoNonModal(Application.Current.MainWindow, true);
                        // Dictionary verwalten
                        DimensioningShapeFormulaEditorDialogs.Add(tableItemDimensioningViewModel, shapeFormulaEditorDialog);
                        return shapeFormulaEditorDialog;
                    }
                    else
                    {
                        // The formula's editor is reused only if it was opened through the formula
                        // overload. If another dimensioning item's dialog set the flag, that
                        // dialog is not in this map, and the call falls through to null.
                        if (FormulaShapeFormulaEditorDialogs.ContainsKey(formulaVm))
                        {
                            FormulaShapeFormulaEditorDialogs[formulaVm].Activate();
                            return FormulaShapeFormulaEditorDialogs[formulaVm];
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Close only raises the dialog's closing; removing the entry and clearing the flag are
        /// left to OnShapeFormulaEditorDialogClosed.
        /// </summary>
        public void CloseDialog(ITableItemFormulaViewModel tableItemFormulaViewModel)
        {
            if (FormulaShapeFormulaEditorDialogs.ContainsKey(tableItemFormulaViewModel))
            {
                FormulaShapeFormulaEditorDialogs[tableItemFormulaViewModel].Close();
            }
        }

        /// <summary>
        /// Looks only in the dimensioning map, so an editor a dimensioning item reached through its
        /// formula's entry is not reported here.
        /// </summary>
        public bool IsDialogOpen(out IShapeFormulaEditorDialog shapeFormulaEditorDialog, ITableItemDimensioningViewModel tableItemDimensioningViewModel)
        {
            shapeFormulaEditorDialog = null;
            if (DimensioningShapeFormulaEditorDialogs.ContainsKey(tableItemDimensioningViewModel))
            {
                shapeFormulaEditorDialog = DimensioningShapeFormulaEditorDialogs[tableItemDimensioningViewModel];
            }
            return shapeFormulaEditorDialog != null;
        }

        public bool IsDialogOpen(out IShapeFormulaEditorDialog shapeFormulaEditorDialog, ITableItemFormulaViewModel tableItemFormulaViewModel)
        {
            shapeFormulaEditorDialog = null;
            if (FormulaShapeFormulaEditorDialogs.ContainsKey(tableItemFormulaViewModel))
            {
                shapeFormulaEditorDialog = FormulaShapeFormulaEditorDialogs[tableItemFormulaViewModel];
            }
            return shapeFormulaEditorDialog != null;
        }

        public void CloseDialog(ITableItemDimensioningViewModel tableItemDimensioningViewModel)
        {
            if (DimensioningShapeFormulaEditorDialogs.ContainsKey(tableItemDimensioningViewModel))
            {
                DimensioningShapeFormulaEditorDialogs[tableItemDimensioningViewModel].Close();
            }
        }

        /// <summary>
        /// Keys are copied with ToList because each Close can raise Closed, whose handler removes
        /// entries from the dictionary being walked.
        /// </summary>
        public void CloseAllDialogs()
        {
            foreach (var shapeFormulaEditorDialog in DimensioningShapeFormulaEditorDialogs.Keys.ToList())
            {
                CloseDialog(shapeFormulaEditorDialog);
            }

            foreach (var shapeFormulaEditorDialog in FormulaShapeFormulaEditorDialogs.Keys.ToList())
            {
                CloseDialog(shapeFormulaEditorDialog);
            }
        }

        /// <summary>
        /// The closed dialog is matched by value, because both maps are keyed by view model.
        /// Clearing IsFormulaEditorOpen lets a later call open a new editor, and unsubscribing
        /// drops the service's hold on the dialog.
        /// </summary>
        private void OnShapeFormulaEditorDialogClosed(object sender, EventArgs e)
        {
            if (sender is IShapeFormulaEditorDialog dialog)
            {
                dialog.Closed -= OnShapeFormulaEditorDialogClosed;

                if (FormulaShapeFormulaEditorDialogs.ContainsValue(dialog))
                {
                    var kv = FormulaShapeFormulaEditorDialogs.First(itm => itm.Value == dialog);
                    kv.Key.IsFormulaEditorOpen = false;
                    FormulaShapeFormulaEditorDialogs.Remove(kv.Key);
                }
                else if (DimensioningShapeFormulaEditorDialogs.ContainsValue(dialog))
                {
                    var kv = DimensioningShapeFormulaEditorDialogs.First(itm => itm.Value == dialog);
                    // For a dimensioning editor the flag lives on the linked formula view model,
                    // which may be null by the time the dialog closes.
                    if (kv.Key.FormulaViewModel != null)
                    {
                        kv.Key.FormulaViewModel.IsFormulaEditorOpen = false;
                    }

                    DimensioningShapeFormulaEditorDialogs.Remove(kv.Key);
                }
            }
        }
    }
}
