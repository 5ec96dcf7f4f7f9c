/*
 * Backs a tool window whose ribbon commands mark stitches as not sunken on the front, the rear or
 * both sides, or flag them for deletion, by editing the SystemModification drawing attribute in
 * the shared global status. Each command flips a checked property. Its setter takes either the
 * attribute already stored in global status (when Alt is held) or an instance from the dependency
 * injection factory, edits it, and hands it to UpdateGsAttribute, which stores or removes it and
 * adjusts the NeedleActions attribute as well. The checked fields are refreshed only by GsChanged,
 * which runs at construction and whenever the global drawing attributes raise Changed.
 * MachineChangedMessage events refresh the enabled state, and Cleanup must run to detach both
 * subscriptions.
 */
using System.ComponentModel;
using System.Windows;
using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.CpsHelp.Id;
using Phx.Components.ViewModelFactory.PatternProject;
using Keyboard = System.Windows.Input.Keyboard;

namespace Phx.Components.UI.VmControls.Common.NotSunkenSymbols
{
    [HelpTopic(HelpTopicId.Order00085Tab02St明色針落としGroup07)]
    public class NotSunkenSymbolsViewModel : ToolWindowContentViewModelBase, IEventAggregatorConsumer<MachineChangedMessage>
    {
        #region Fields
        /// <summary>
        /// Shared global status whose drawing attributes are both read and written by this view
        /// model.
        /// </summary>
        readonly IGlobalStatus globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
        #endregion

        #region Con-/Destructors
        public NotSunkenSymbolsViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            // The subscription is made before the design-mode check, so it also exists in the
            // designer; Cleanup removes it.
            EventAggregator.Subscribe(this);

            PatternProjectData = patternProjectDataViewModel.PatternProjectData;
            // This is null when the project has no pattern collection, and then IsNotSunkenEnabled
            // is false.
            MachineData = PatternProjectData.PatternCollection?.MachineData;

            globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            globalStatus.DrawingAttributes.Changed += GlobalStatus_DrawingAttributesChanged;
            // In the designer the commands stay null and every checked flag keeps its default of
            // false.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                return;
            }
            // The commands are created first, and then the checked flags are seeded from the
            // current global status.
            InitOthers();
            GsChanged();
        }
        #endregion

        #region Properties
        /// <summary>
        /// True when a machine is present and its system reports either none-loop stitch or
        /// none-loop tuck as anything other than OptionalAttrib.No.
        /// </summary>
        public bool IsNotSunkenEnabled => MachineData != null &&
                                          (MachineData.Attrib.System.HasNoneLoopStitch != OptionalAttrib.No ||
                                           MachineData.Attrib.System.HasNoneLoopTuck != OptionalAttrib.No);

        public IMachineData MachineData { get; }
        public IPatternProjectData PatternProjectData { get;  }
        #endregion

        #region Methods
        /// <summary>
        /// Only a message carrying this view model's own machine instance refreshes the enabled
        /// state; == on interface types compares references.
        /// </summary>
        public void Handle(MachineChangedMessage message)
        {
            if (MachineData == message.MachineData)
            {
                OnPropertyChanged(() => IsNotSunkenEnabled);
            }
        }

        /// <summary>
        /// Detaches the event aggregator subscription and the drawing attributes handler, both of
        /// which the constructor attached.
        /// </summary>
        public override void Cleanup()
        {
            EventAggregator.Unsubscribe(this);
            globalStatus.DrawingAttributes.Changed -= GlobalStatus_DrawingAttributesChanged;
            base.Cleanup();
        }

        /// <summary>
        /// Re-reads the checked flags and then raises PropertyChanged with an empty name, which WPF
        /// bindings treat as a change to all properties, so every checkbox state is read again at
        /// once.
        /// </summary>
        private void GlobalStatus_DrawingAttributesChanged(object sender, System.EventArgs<DrawingAttributeKind> e)
        {
            GsChanged();
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Each command only flips its checked property, and the real work happens in that
        /// property's setter. The keys select the small ribbon image and the translated screen tip.
        /// </summary>
        internal void InitOthers()
        {
            NotSunkenFrontCommand =
                new ActionRibbonCommand(() => { IsNotSunkenFrontChecked = !IsNotSunkenFrontChecked; })
                {
                    ImageSourceSmallKey = "NotSunkenStitchFront21",
                    ScreenTipDescriptionTranslationKey = "NotSunkenFrontToolwinIcon"
                };
            NotSunkenRearCommand =
                new ActionRibbonCommand(() => { IsNotSunkenRearChecked = !IsNotSunkenRearChecked; })
                {
                    ImageSourceSmallKey = "NotSunkenStitchRear21",
                    ScreenTipDescriptionTranslationKey = "NotSunkenRearToolwinIcon"
                };
            NotSunkenFrontAndRearCommand =
                new ActionRibbonCommand(() => { IsNotSunkenFrontAndRearChecked = !IsNotSunkenFrontAndRearChecked; })
                {
                    ImageSourceSmallKey = "NotSunkenStitchFrontAndRear21",
                    ScreenTipDescriptionTranslationKey = "NotSunkenFrontAndRearToolwinIcon"
                };

            SystemModificationDeleteCommand =
                new ActionRibbonCommand(() => { IsNotSunkenDeleteChecked = !IsNotSunkenDeleteChecked; })
                {
                    ImageSourceSmallKey = "NotSunkenStitchDelete21",
                    ScreenTipDescriptionTranslationKey = "NotSunkenDeleteToolwinIcon"
                };

            DevoreeFrontCommand = new ActionRibbonCommand(() => { IsDevoreeFrontChecked = !IsDevoreeFrontChecked; })
            {
                ImageSourceSmallKey = "DevoreeFront21", ScreenTipDescriptionTranslationKey = "ViewModelFactory_NeedleActionDevoreeFront"
            };
            DevoreeRearCommand = new ActionRibbonCommand(() => { IsDevoreeRearChecked = !IsDevoreeRearChecked; })
            {
                ImageSourceSmallKey = "DevoreeRear21", ScreenTipDescriptionTranslationKey = "ViewModelFactory_NeedleActionDevoreeRear"
            };
        }
        #endregion

        #region Properties
        /// <summary>
        /// These backing fields are written only by GsChanged. The setters below never assign them,
        /// so the displayed state follows what global status reports back.
        /// </summary>
        private bool isNotSunkenDeleteChecked;
        private bool isNotSunkenFrontAndRearChecked;
        private bool isNotSunkenFrontChecked;
        private bool isNotSunkenRearChecked;
        private bool isDevoreeFrontChecked;
        private bool isDevoreeRearChecked;

        /// <summary>
        /// Unchecking writes NotSet instead of leaving the side alone. With Alt held, this clears
        /// the front side of the stored attribute and keeps its rear side.
        /// </summary>
        public bool IsNotSunkenFrontChecked
        {
            get { return isNotSunkenFrontChecked; }
            set
            {
                if (value == IsNotSunkenFrontChecked)
                {
                    return;
                }
                IDrawingAttributeSystemModificationNeedleData daSystemModification = GetGsSystemModificationNeedleDataDrawingAttribute();
                daSystemModification.Front = value ? SystemModificationKind.NotSunken : SystemModificationKind.NotSet;
                UpdateGsAttribute(daSystemModification);
            }
        }

        public bool IsNotSunkenRearChecked
        {
            get { return isNotSunkenRearChecked; }
            set
            {
                if (value == IsNotSunkenRearChecked)
                {
                    return;
                }
                IDrawingAttributeSystemModificationNeedleData daSystemModification = GetGsSystemModificationNeedleDataDrawingAttribute();
                daSystemModification.Rear = value ? SystemModificationKind.NotSunken : SystemModificationKind.NotSet;
                UpdateGsAttribute(daSystemModification);
            }
        }

        /// <summary>
        /// Sets both sides in one step. Unchecking clears both sides, even if one of them had been
        /// set on its own before.
        /// </summary>
        public bool IsNotSunkenFrontAndRearChecked
        {
            get { return isNotSunkenFrontAndRearChecked; }
            set
            {
                if (value == IsNotSunkenFrontAndRearChecked)
                {
                    return;
                }
                IDrawingAttributeSystemModificationNeedleData daSystemModification = GetGsSystemModificationNeedleDataDrawingAttribute();
                daSystemModification.Front = value ? SystemModificationKind.NotSunken : SystemModificationKind.NotSet;
                daSystemModification.Rear = value ? SystemModificationKind.NotSunken : SystemModificationKind.NotSet;
                UpdateGsAttribute(daSystemModification);
            }
        }

        /// <summary>
        /// Only toggles DoDelete. UpdateGsAttribute then decides whether an attribute with no
        /// marked side is still kept.
        /// </summary>
        public bool IsNotSunkenDeleteChecked
        {
            get { return isNotSunkenDeleteChecked; }
            set
            {
                if (value == IsNotSunkenDeleteChecked)
                {
                    return;
                }
                IDrawingAttributeSystemModificationNeedleData daSystemModification = GetGsSystemModificationNeedleDataDrawingAttribute();
                daSystemModification.DoDelete = value;
                UpdateGsAttribute(daSystemModification);
            }
        }

        public bool IsDevoreeFrontChecked
        {
            get { return isDevoreeFrontChecked; }
            set
            {
                if (value == IsDevoreeFrontChecked)
                {
                    return;
                }
                // other version: SystemModificationKind holds no Devoree here
                // IDrawingAttributeSystemModificationNeedleData daSystemModification = GetGsSystemModificationNeedleDataDrawingAttribute();
                // daSystemModification.Front = value ? SystemModificationKind.Devoree : SystemModificationKind.NotSet;
                // UpdateGsAttribute(daSystemModification);
            }
        }

        public bool IsDevoreeRearChecked
        {
            get { return isDevoreeRearChecked; }
            set
            {
                if (value == IsDevoreeRearChecked)
                {
                    return;
                }
                // other version: SystemModificationKind holds no Devoree here
                // IDrawingAttributeSystemModificationNeedleData daSystemModification = GetGsSystemModificationNeedleDataDrawingAttribute();
                // daSystemModification.Rear = value ? SystemModificationKind.Devoree : SystemModificationKind.NotSet;
                // UpdateGsAttribute(daSystemModification);
            }
        }

        public ActionRibbonCommand NotSunkenFrontCommand { get; private set; }
        public ActionRibbonCommand NotSunkenRearCommand { get; private set; }
        public ActionRibbonCommand NotSunkenFrontAndRearCommand { get; private set; }
        public ActionRibbonCommand SystemModificationDeleteCommand { get; private set; }
        public ActionRibbonCommand DevoreeFrontCommand { get; private set; }
        public ActionRibbonCommand DevoreeRearCommand { get; private set; }
        #endregion
        #region Methodes
        /// <summary>
        /// Derives every flag from the stored SystemModification attribute. For example, Front
        /// NotSunken with Rear NotSet gives front true, rear false and front-and-rear false,
        /// because the combined flag needs both sides to be NotSunken.
        /// </summary>
        public void GsChanged()
        {
            if (globalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.SystemModification, out IDrawingAttributeSystemModificationNeedleData daSystemModification))
            {
                isNotSunkenFrontChecked = daSystemModification.Front == SystemModificationKind.NotSunken;
                isNotSunkenRearChecked = daSystemModification.Rear == SystemModificationKind.NotSunken;
                isNotSunkenFrontAndRearChecked = daSystemModification.Front == SystemModificationKind.NotSunken && daSystemModification.Rear == SystemModificationKind.NotSunken;
                isNotSunkenDeleteChecked = daSystemModification.DoDelete;
                isDevoreeFrontChecked = false /* daSystemModification.Front == SystemModificationKind.Devoree - other version */;
                isDevoreeRearChecked = false /* daSystemModification.Rear == SystemModificationKind.Devoree - other version */;
            }
            else
            {
                // With no SystemModification attribute stored, every flag falls back to false.
                isNotSunkenFrontChecked = false;
                isNotSunkenRearChecked = false;
                isNotSunkenFrontAndRearChecked = false;
                isNotSunkenDeleteChecked = false;
                isDevoreeFrontChecked = false;
                isDevoreeRearChecked = false;
            }
        }

        /// <summary>
        /// With Alt held, the edit starts from the stored attribute, so sides combine. For example,
        /// with Front already NotSunken, checking rear writes Rear into that same object, and the
        /// stored attribute then marks both sides.
        /// </summary>
        private IDrawingAttributeSystemModificationNeedleData GetGsSystemModificationNeedleDataDrawingAttribute()
        {
            if (Keyboard.IsKeyDown(System.Windows.Input.Key.LeftAlt) || Keyboard.IsKeyDown(System.Windows.Input.Key.RightAlt))
            {
                if (globalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.SystemModification,out IDrawingAttributeSystemModificationNeedleData daSystemModification))
                {
                    return daSystemModification;
                }
            }
            // Without Alt, or when nothing is stored yet, the edit starts from an instance
            // supplied by the factory instead of the stored attribute.
            return DependencyInjectionFactory.GetInstance<IDrawingAttributeSystemModificationNeedleData>();
        }

        /// <summary>
        /// With Alt held, the system modification is reconciled with a pending delete in either
        /// attribute. Without Alt, the NeedleActions attribute is dropped. The final step either
        /// stores the attribute or removes it.
        /// </summary>
        private void UpdateGsAttribute(IDrawingAttributeSystemModificationNeedleData daSystemModification)
        {
            if (Keyboard.IsKeyDown(System.Windows.Input.Key.LeftAlt) || Keyboard.IsKeyDown(System.Windows.Input.Key.RightAlt))
            {
                // check for delete-action
                globalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.NeedleActions, out IDrawingAttributeNeedleActions daNeedleAction);   // Zielnadelaktion
                globalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.SystemModification, out IDrawingAttributeSystemModificationNeedleData gsDaSystemModification);   // Ziel-Nadeleinstich
                // A delete counts as requested when either the stored needle action or the stored
                // system modification carries DoDelete.
                bool isDoDeleteRequested = (daNeedleAction != null && daNeedleAction.DoDelete) || (gsDaSystemModification?.DoDelete ?? false);
                bool isDoDeleteAvailable = false;
                // Delete counts as available only when the needle action attribute itself asks for
                // delete and names an action other than Not on at least one side.
                if (daNeedleAction != null)
                {
                    isDoDeleteAvailable = daNeedleAction.DoDelete && (daNeedleAction.NeedleActionFront != NeedleActionId.Not ||
                                                                      daNeedleAction.NeedleActionRear != NeedleActionId.Not);
                }

                // Neither side is marked, so this attribute matters only for deleting.
                if (daSystemModification.Front == SystemModificationKind.NotSet && daSystemModification.Rear == SystemModificationKind.NotSet)
                {
                    if (isDoDeleteRequested)
                    {
                        if (isDoDeleteAvailable)
                        {
                            // The needle action attribute already carries a usable delete, so the
                            // system modification is removed and its delete flag is cleared.
                            globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.SystemModification);
                            daSystemModification.DoDelete = false;
                        }
                        else
                        {
                            // Otherwise, a needle action attribute with Not on both sides and
                            // DoDelete set is built and passed to Toggle for NeedleActions, and
                            // the system modification also keeps DoDelete.
                            IDrawingAttributeNeedleActions da = DependencyInjectionFactory.GetInstance<IDrawingAttributeNeedleActions>();
                            da.SetNeedleActionIds(new NeedleActionIds(NeedleActionId.Not, NeedleActionId.Not));
                            da.DoDelete = true;
                            globalStatus.DrawingAttributes.Toggle(DrawingAttributeKind.NeedleActions, da);
                            daSystemModification.DoDelete = true;
                        }
                    }
                }
                else
                {
                    // A side is marked, so a pending delete is carried into the system
                    // modification. A needle action attribute that cannot supply the delete itself
                    // is removed.
                    if (isDoDeleteRequested)
                    {
                        daSystemModification.DoDelete = true;
                        if (!isDoDeleteAvailable)
                        {
                            globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.NeedleActions);
                        }
                    }
                }
            }
            else
            {
                // Without Alt, any stored NeedleActions attribute is removed.
                if (globalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.NeedleActions, out IDrawingAttributeNeedleActions daNeedleAction))
                {
                    globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.NeedleActions);
                }
            }

            // An attribute with no marked side and no delete is removed, and anything else is
            // added. For example, with Alt held, Front NotSunken, Rear NotSet and no delete
            // pending anywhere, unchecking front leaves NotSet, NotSet and false, so the attribute
            // is removed.
            if (daSystemModification.Front == SystemModificationKind.NotSet &&  
                daSystemModification.Rear  == SystemModificationKind.NotSet &&
                !daSystemModification.DoDelete)
            {
                globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.SystemModification);
            }
            else
            {
                globalStatus.DrawingAttributes.Add(DrawingAttributeKind.SystemModification, daSystemModification);
            }
        }
        #endregion
    }
}
