/*
 * Presents a yarn's stitch geometry data as percentages for editing: each getter multiplies the
 * stored fraction by 100, and each setter divides by 100 before writing back. Most writes run
 * inside a StitchGeometry transaction and pass through UpdateYarn. UpdateYarn collects the yarns
 * whose textures changed and refreshes either the whole collection's bitmaps or only the parent
 * element's preview. Changes reported by the data object flow the other way:
 * OnStitchGeometryChanged turns them into property notifications and a weak Changed event. Cleanup
 * must be called to detach from the data object's Changed event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Common;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection
{
    public class StitchGeometryViewModel : BindingBase, ICleanup, IStitchGeometryViewModel
    {
        /// <summary>
        /// Backs the public Changed event; subscribers are held through UiWeakEvent rather than a
        /// plain delegate field.
        /// </summary>
        private readonly UiWeakEvent changedUiWeakEvent = new UiWeakEvent();

        #region Constructors

        /// <summary>
        /// The data object's Changed handler is attached here and is removed only by Cleanup.
        /// </summary>
        public StitchGeometryViewModel(
            YarnElementCollectionViewModel yarnElementCollectionViewModel, 
            YarnElementViewModel parentElement, 
            IStitchGeometryData stitchGeometry)

        {
            ParentViewModel = parentElement;
            YarnElementCollectionViewModel = yarnElementCollectionViewModel;
            StitchGeometry = stitchGeometry;
            StitchGeometry.Changed += OnStitchGeometryChanged;
            // MaxValue is fixed at construction: 300 by default, raised to 800 when the authoring
            // right is granted, and not checked again if rights change later.
            MaxValue = 300f;
            if (AccessSecurity.IsRightGranted(SecurityRights.AuthoringRights))
            {
                MaxValue = 800f;
            }
        }

        /// <summary>
        /// May be null; UpdateYarn then falls back to refreshing only the parent element's preview.
        /// </summary>
        [CanBeNull]
        public YarnElementCollectionViewModel YarnElementCollectionViewModel { get; }

        public YarnElementViewModel ParentViewModel { get; }
        #endregion

        #region Public

        public bool Uniform
        {
            get
            {
                return StitchGeometry.Uniform;
            }
            set
            {
                // Unlike the other setters, this one writes straight to the data object, with no
                // transaction and no UpdateYarn, so no yarn bitmap or preview is refreshed from
                // here.
                if (!Equals(Uniform, value))
                {
                    StitchGeometry.Uniform = value;
                }
            }
        }

        public StitchGeometryType StitchGeometryModel
        {
            get
            {
                return StitchGeometry.StitchGeometryModel;
            }
            set
            {
                // The enum value is stored as it is, with no percentage scaling.
                if (!Equals(StitchGeometryModel, value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.StitchGeometry, () =>
                    {
                        UpdateYarn(() => StitchGeometry.StitchGeometryModel = value);
                    });
                }
            }
        }

        /// <summary>
        /// Read-only after construction; nothing in this class clamps the percentage setters
        /// against it.
        /// </summary>
        public float MaxValue { get; }

        public IStitchGeometryData StitchGeometry { get; }

        /// <summary>
        /// Handlers added here receive the same StitchGeometryDataProperties value the data object
        /// reported, sent again with this view model as sender.
        /// </summary>
        public event EventHandler<EventArgs<StitchGeometryDataProperties>> Changed
        {
            add
            {
                changedUiWeakEvent.Add(value);
            }
            remove
            {
                changedUiWeakEvent.Remove(value);
            }
        }
        #endregion

        #region Stitch Geometry

        /// <summary>
        /// Reads back only StitchFlankCenterOutside, so after the six components are edited
        /// separately this shows that one value rather than any combination of them.
        /// </summary>
        public float StitchGeometryOverall
        {
            get { return StitchGeometry.StitchFlankCenterOutside * 100f; }
            set
            {
                // Setting 40 stores 0.4 into all six flank, head and transition components inside
                // one transaction and one UpdateYarn pass.
                float newValue = value / 100f;
                // There is no equality check here, so writing the current value still opens a
                // transaction and runs UpdateYarn.
                TransactionManagerHelper.UseTransaction(TransactionId.StitchGeometry, () =>
                {
                    UpdateYarn(() =>
                    {
                        StitchGeometry.StitchFlankCenterOutside = newValue;
                        StitchGeometry.StitchFlankCenterInside = newValue;
                        StitchGeometry.StitchHeadCenterOutside = newValue;
                        StitchGeometry.StitchHeadCenterInside = newValue;
                        StitchGeometry.StitchTransitionFlankToHeadOutside = newValue;
                        StitchGeometry.StitchTransitionFlankToHeadInside = newValue;
                    });
                });
            }
        }

        public float M1Like_Overall
        {
            get
            {
                return StitchGeometry.M1Like_Overall * 100f;
            }
            set
            {
                // Comparing against the scaled getter skips the transaction and the yarn refresh
                // when the value is unchanged; each component setter below repeats this pattern.
                if (!Equals(M1Like_Overall, value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.StitchGeometry, () =>
                    {
                        UpdateYarn(() =>
                        {
                            // Example: a value of 125 stores 1.25, and the getter then returns 125
                            // again.
                            StitchGeometry.M1Like_Overall = value / 100f;
                        });
                    });
                }
            }
        }

        /// <summary>
        /// Each of the six component setters writes only its own field, unlike
        /// StitchGeometryOverall, which writes all six.
        /// </summary>
        public float StitchFlankCenterOutside
        {
            get
            {
                return StitchGeometry.StitchFlankCenterOutside * 100f;
            }
            set
            {
                if (!Equals(StitchFlankCenterOutside, value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.StitchGeometry, () =>
                    {
                        UpdateYarn(() =>
                        {
                            StitchGeometry.StitchFlankCenterOutside = value / 100f;
                        });
                    });
                }
            }
        }

        public float StitchFlankCenterInside
        {
            get
            {
                return StitchGeometry.StitchFlankCenterInside * 100f;
            }
            set
            {
                if (!Equals(StitchFlankCenterInside, value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.StitchGeometry, () =>
                    {
                        UpdateYarn(() =>
                        {
                            StitchGeometry.StitchFlankCenterInside = value / 100f;
                        });
                    });
                }
            }
        }

        public float StitchHeadCenterOutside
        {
            get
            {
                return StitchGeometry.StitchHeadCenterOutside * 100f;
            }
            set
            {
                if (!Equals(StitchHeadCenterOutside, value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.StitchGeometry, () =>
                    {
                        UpdateYarn(() =>
                        {
                            StitchGeometry.StitchHeadCenterOutside = value / 100f;
                        });
                    });
                }
            }
        }

        public float StitchHeadCenterInside
        {
            get
            {
                return StitchGeometry.StitchHeadCenterInside * 100f;
            }
            set
            {
                if (!Equals(StitchHeadCenterInside, value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.StitchGeometry, () =>
                    {
                        UpdateYarn(() =>
                        {
                            StitchGeometry.StitchHeadCenterInside = value / 100f;
                        });
                    });
                }
            }
        }

        public float StitchTransitionFlankToHeadOutside
        {
            get
            {
                return StitchGeometry.StitchTransitionFlankToHeadOutside * 100f;
            }
            set
            {
                if (!Equals(StitchTransitionFlankToHeadOutside, value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.StitchGeometry, () =>
                    {
                        UpdateYarn(() =>
                        {
                            StitchGeometry.StitchTransitionFlankToHeadOutside = value / 100f;
                        });
                    });
                }
            }
        }

        public float StitchTransitionFlankToHeadInside
        {
            get
            {
                return StitchGeometry.StitchTransitionFlankToHeadInside * 100f;
            }
            set
            {
                if (!Equals(StitchTransitionFlankToHeadInside, value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.StitchGeometry, () =>
                    {
                        UpdateYarn(() =>
                        {
                            StitchGeometry.StitchTransitionFlankToHeadInside = value / 100f;
                        });
                    });
                }
            }
        }

        #endregion

        #region Clean up

        /// <summary>
        /// Removes only the data object subscription; handlers registered on this view model's
        /// Changed event stay in changedUiWeakEvent.
        /// </summary>
        public void Cleanup()
        {
            StitchGeometry.Changed -= OnStitchGeometryChanged;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Runs the given data change through YarnTextureHelper, which hands back the keys of the
        /// yarns whose textures changed, and then refreshes whichever view shows them.
        /// </summary>
        private void UpdateYarn(Action action)
        {
            // The texture coordinator is looked up from the dependency injection container on
            // every call rather than kept in a field.
            IReadOnlyList<YarnKey> changedYarns = YarnTextureHelper.HandleTransactionAndGetChangedYarns(DependencyInjectionFactory.GetInstance<IYarnTextureCoordinator>(), action);

            // When a collection view model exists, it receives the whole list, even if it is null
            // or empty. Otherwise the parent preview is refreshed only if the list is non-null and
            // contains the parent's YarnKey.
            if (YarnElementCollectionViewModel != null)
            {
                YarnElementCollectionViewModel.UpdateYarnBitmaps(changedYarns);
            }
            else if (changedYarns != null && changedYarns.Contains(ParentViewModel.YarnKey))
            {
                ParentViewModel.UpdatePreview();
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Turns a data-side change into view-model notifications, then forwards the argument to
        /// this view model's own Changed subscribers.
        /// </summary>
        private void OnStitchGeometryChanged(object sender, EventArgs<StitchGeometryDataProperties> e)
        {
            switch (e.Argument)
            {
                // Each of the six components also announces StitchGeometryOverall, so a bound
                // overall control reads its value again after any component edit.
                case StitchGeometryDataProperties.StitchFlankCenterOutside:
                    OnPropertyChanged(() => StitchFlankCenterOutside);
                    OnPropertyChanged(() => StitchGeometryOverall);
                    break;
                case StitchGeometryDataProperties.StitchFlankCenterInside:
                    OnPropertyChanged(() => StitchFlankCenterInside);
                    OnPropertyChanged(() => StitchGeometryOverall);
                    break;
                case StitchGeometryDataProperties.StitchHeadCenterOutside:
                    OnPropertyChanged(() => StitchHeadCenterOutside);
                    OnPropertyChanged(() => StitchGeometryOverall);
                    break;
                case StitchGeometryDataProperties.StitchHeadCenterInside:
                    OnPropertyChanged(() => StitchHeadCenterInside);
                    OnPropertyChanged(() => StitchGeometryOverall);
                    break;
                case StitchGeometryDataProperties.StitchTransitionFlankToHeadOutside:
                    OnPropertyChanged(() => StitchTransitionFlankToHeadOutside);
                    OnPropertyChanged(() => StitchGeometryOverall);
                    break;
                case StitchGeometryDataProperties.StitchTransitionFlankToHeadInside:
                    OnPropertyChanged(() => StitchTransitionFlankToHeadInside);
                    OnPropertyChanged(() => StitchGeometryOverall);
                    break;
                // M1Like_Overall is separate from StitchGeometryOverall and does not refresh it.
                case StitchGeometryDataProperties.M1Like_Overall:    
                    OnPropertyChanged(() => M1Like_Overall);
                    break;
                case StitchGeometryDataProperties.Uniform:
                    OnPropertyChanged(() => Uniform);
                    break;
                case StitchGeometryDataProperties.StitchGeometryModel:
                    OnPropertyChanged(() => StitchGeometryModel);
                    break;
            }

            // Runs after the switch for every argument, including values that no case handles.
            changedUiWeakEvent.FireEvent(this, new EventArgs<StitchGeometryDataProperties>(e.Argument));
        }
        #endregion

    }
}
