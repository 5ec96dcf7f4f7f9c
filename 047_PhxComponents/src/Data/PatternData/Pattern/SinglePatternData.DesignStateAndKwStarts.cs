/*
 * Manages a pattern's design state, its expanded state and two lists of KwStart items (tubes and
 * types). The design state is loaded lazily from an XML file in the project's working directory,
 * named from DesignStateData and the pattern key, then cached in designState and registered under
 * usedInformation; UnloadDesignState undoes this and deletes the file. Expanded states are built
 * from the cached design state's needle defaults and needle count, so designState must be loaded
 * before either create method runs. Adding or deleting a KwStart item follows one sequence:
 * relocate the item, record a transaction task, change the list, mark the pattern modified and
 * fire a collection event.
 */
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.UsedFlags;
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Xml.Serialization;
using Phx.Components.Data.PatternData.Start;
using Phx.Translation;

namespace Phx.Components.Data.PatternData.Pattern
{
    internal partial class SinglePatternData
        : ISinglePatternData,
          IModifyEnqueue,
          IEventAggregatorConsumer<TableItemModifyMessage>
    {
        /// <summary>
        /// Reads both flags fresh from IInterProcessData on every call. With pattern only it
        /// returns the translated pattern name; with both it returns the project and pattern names
        /// joined by "_" (project "A", pattern "B" gives "A_B" before
        /// MakeMachineCompatibleFilename); with project only it returns the project name.
        /// </summary>
        public string GenerateSintralName()
        {
            var settings = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            var useProjectInSintral = settings.GetUseProjectNameInSintral();
            var usePatternInSintral = settings.GetUsePatternNameInSintral();

            var sintralFileName = string.Empty;

            if (usePatternInSintral && !useProjectInSintral)
            {
                sintralFileName = TranslationManager.GetTextByGID(Name).MakeMachineCompatibleFilename(true);
            }
            else if (useProjectInSintral && usePatternInSintral)
            {
                // The pattern-only case was already taken above, so the next branch is reached
                // only when the project flag is set and the pattern flag is not.
                sintralFileName = (TranslationManager.GetTextByGID(Order.PatternCollection.MetaData.Name) + "_" + TranslationManager.GetTextByGID(Name)).MakeMachineCompatibleFilename(true);
            }
            else if (useProjectInSintral)
            {
                sintralFileName = TranslationManager.GetTextByGID(Order.PatternCollection.MetaData.Name).MakeMachineCompatibleFilename(true);
            }

            // Stays empty when neither flag is set.
            return sintralFileName;
        }

        private void FireChangedEvent(SinglePatternProperties property)
            => changedEvent.FireEvent(this, new EventArgs<SinglePatternProperties>(property));

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private void OnConfigurationDataChanged(object sender, EventArgs<ConfigurationProperties> eventArgs)
        {
        }

        IDesignStateData ISinglePatternData.DesignState
            => DesignState;

        /// <summary>
        /// Returns the cached instance when present; otherwise checks the file system again on each
        /// call. It returns null when the file is missing or fails to load. The path is built by
        /// plain concatenation, so the file lies inside the working directory only if
        /// WorkingDirectory ends with a separator.
        /// </summary>
        public DesignStateData DesignState
        {
            get
            {
                if (designState != null)
                {
                    return designState;
                }

                var workingDirectory = order.PatternCollection.PatternProject.WorkingDirectory;
                //Always verify if the file exists
                if (IsDesignStateExisting)
                {
                    if (File.Exists($"{workingDirectory}{nameof(DesignStateData)}_{key}.xml"))
                    {
                        designState = new DesignStateData(this);
                        if (designState.LoadTemporary(workingDirectory))
                        {
                            // Registers the loaded state's used information under this pattern,
                            // but only after a successful load.
                            usedInformation.AddChild(designState.UsedInformation);
                            return designState;
                        }
                        designState = null;
                    }
                }
                else
                {
                    if (File.Exists($"{workingDirectory}{nameof(DesignStateData)}_{key}.xml"))
                    {
                        designState = new DesignStateData(this);
                        if (designState.LoadTemporary(workingDirectory))
                        {
                            usedInformation.AddChild(designState.UsedInformation);
                            return designState;
                        }
                        else
                        {
                            designState = null;
                            // A failed load while the flag was false sets the flag, so later calls
                            // take the first branch, which resets the cache on failure.
                            IsDesignStateExisting = true;
                        }
                    }
                }
                return null;
            }
        }

        IThumbnail ISinglePatternData.DesignStateThumbnail
            => designStateThumbnail;

        public Thumbnail DesignStateThumbnail
            => designStateThumbnail;

        public bool IsDesignStateExisting { get; internal set; }

        /// <summary>
        /// Requires a loaded design state, because designState.UsedInformation is read without a
        /// null check. Deleting the file stops the DesignState getter from reloading it later.
        /// </summary>
        public void UnloadDesignState()
        {
            usedInformation.RemoveChild(designState.UsedInformation);
            designState = null;
            IsDesignStateExisting = false;

            var workingDirectory = order.PatternCollection.PatternProject.WorkingDirectory;
            var filePath = $"{workingDirectory}{nameof(DesignStateData)}_{key}.xml";

            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            // The handler is detached before Cleanup, so a late update request cannot render from
            // the design state that was just cleared.
            designStateThumbnail.UpdateThumbnailRequest -= OnDesignStateThumbnailOnUpdateRequest;
            designStateThumbnail.Cleanup();
        }

        /// <summary>
        /// Renders a 64 by 64 thumbnail of the loaded design state into the thumbnail's byte data.
        /// It does nothing when no design state is loaded.
        /// </summary>
        private void OnDesignStateThumbnailOnUpdateRequest(object sender, EventArgs eventArgs)
        {
            if (designState != null)
            {
                designStateThumbnail.ThumbnailData = designState.CreateThumbnail(new Dimension<int>(64, 64)).ToByteArray();
            }
        }

        IExpandedStateData ISinglePatternData.ExpandedState
            => expandedState;

        internal ExpandedStateData ExpandedState
            => expandedState;

        /// <summary>
        /// The cast throws for any other IExpandedStateData implementation. The field is replaced
        /// without updating usedInformation and without firing a change event.
        /// </summary>
        void ISinglePatternData.ReassignExpandedStateDuringTechnicalProcessing(IExpandedStateData technicalExpandedState) => expandedState = (ExpandedStateData)technicalExpandedState;

        [XmlIgnore]
        public Guid ExpandedStateId
        {
            get => expandedStateId;
            set => expandedStateId = value;
        }
         [XmlIgnore] public ColorsAndSettingsForRasterViewsData ColorsAndSettingsForExpandedState { get; }

        /// <summary>
        /// Reuses the existing expanded state object if there is one. Its used information is
        /// removed first, so AddChild below does not register it twice.
        /// </summary>
        public IExpandedStateData CreateExpandedState(int rowCount)
        {
            var newExpandedState = expandedState ?? new ExpandedStateData(this);
            if( expandedState != null)
            {
                usedInformation.RemoveChild(expandedState.UsedInformation);
            }
            // Copies the design state's needle defaults, then forces front and rear needle actions
            // to Float and the Ke key to Empty.
            newExpandedState.DefaultNeedleData.InitFrom(designState.DefaultNeedleData, false);
            newExpandedState.DefaultNeedleData.DefaultNeedleActionFrontValue = NeedleActionId.Float;
            newExpandedState.DefaultNeedleData.DefaultNeedleActionRearValue = NeedleActionId.Float;
            newExpandedState.DefaultNeedleData.DefaultKeKeyValue = KeKey16.Empty;
            // The expanded grid has as many needles as the design state and rowCount rows.
            newExpandedState.CreateStateData(designState.NrOfNeedles, rowCount);
            newExpandedState.UpdateUsedInformation();
            usedInformation.AddChild(newExpandedState.UsedInformation);
            expandedState = newExpandedState;
            FireChangedEvent(SinglePatternProperties.ExpandedState);
            return newExpandedState;
        }

        /// <summary>
        /// Uses the same initialisation as CreateExpandedState, but the result is not stored,
        /// registered in usedInformation or announced by an event. The caller owns it.
        /// </summary>
        public IExpandedStateData CreatePartialExpandedState(int rowCount)
        {
            var partialExpandedState = new PartialExpandedStateData(this);
            partialExpandedState.DefaultNeedleData.InitFrom(designState.DefaultNeedleData, false);
            partialExpandedState.DefaultNeedleData.DefaultNeedleActionFrontValue = NeedleActionId.Float;
            partialExpandedState.DefaultNeedleData.DefaultNeedleActionRearValue = NeedleActionId.Float;
            partialExpandedState.DefaultNeedleData.DefaultKeKeyValue = KeKey16.Empty;
            partialExpandedState.CreateStateData(designState.NrOfNeedles, rowCount);
            return partialExpandedState;
        }

        /// <summary>
        /// Does nothing when no expanded state is loaded, so the change event fires only when
        /// something was actually removed.
        /// </summary>
        public void UnloadExpandedState()
        {
            if (expandedState != null)
            {
                usedInformation.RemoveChild(expandedState.UsedInformation);
                expandedState = null;
                FireChangedEvent(SinglePatternProperties.ExpandedState);
            }
        }

        #region KwStart tubes.
        /// <summary>
        /// Subscriptions are forwarded to kwStartTubesCollectionChangedEvent, which
        /// FireKwStartTubesCollectionChangedEvent raises.
        /// </summary>
        public event EventHandler<EventArgs<KwStartTubesChangeType, IKwStartTubeData>> KwStartTubesCollectionChanged
        {
            add => kwStartTubesCollectionChangedEvent.Add(value);
            remove => kwStartTubesCollectionChangedEvent.Remove(value);
        }

        IReadOnlyList<IKwStartTubeData> ISinglePatternData.KwStartTubes
            => kwStartTubes;

        [NotNull]
        internal IReadOnlyList<KwStartTubeData> KwStartTubes
            => kwStartTubes;

        /// <summary>
        /// The new tube has a null owner and is not in the list until AddKwStartTube is called.
        /// </summary>
        IKwStartTubeData ISinglePatternData.CreateKwStartTube()
            => new KwStartTubeData(null);

        internal KwStartTubeData CreateKwStartTube()
            => new KwStartTubeData(null);

        /// <summary>
        /// The cast throws if the item is not a KwStartTubeData.
        /// </summary>
        void ISinglePatternData.AddKwStartTube(IKwStartTubeData item)
            => AddKwStartTube((KwStartTubeData)item);

        /// <summary>
        /// There is no duplicate check, so adding the same tube twice lists it twice. The
        /// transaction task (old null, new item) is recorded before the list changes, and listeners
        /// are notified last, after SetModified.
        /// </summary>
        internal void AddKwStartTube([NotNull] KwStartTubeData realItem)
        {
            realItem.Relocate(this);
            AddTransactionTask<KwStartTubeData>(null, realItem, KwStartTubesChangeType.Added);
            kwStartTubes.Add(realItem);
            SetModified();
            FireKwStartTubesCollectionChangedEvent(KwStartTubesChangeType.Added, realItem);
        }

        void ISinglePatternData.DeleteKwStartTube(IKwStartTubeData item)
            => DeleteKwStartTube((KwStartTubeData)item);

        /// <summary>
        /// An item that is not in the list is ignored, with no transaction, modification or event.
        /// Otherwise it is removed, recorded as a transaction (old item, new null), detached from
        /// this pattern by relocating it to null, and then announced.
        /// </summary>
        internal void DeleteKwStartTube([NotNull] KwStartTubeData realItem)
        {
            if (kwStartTubes.Contains(realItem))
            {
                kwStartTubes.Remove(realItem);
                AddTransactionTask(realItem, null, KwStartTubesChangeType.Removed);
                realItem.Relocate(null);
                SetModified();
                FireKwStartTubesCollectionChangedEvent(KwStartTubesChangeType.Removed, realItem);
            }
        }

        /// <summary>
        /// Sends the change type together with the affected item, so listeners can tell additions
        /// from removals.
        /// </summary>
        private void FireKwStartTubesCollectionChangedEvent(KwStartTubesChangeType changeTube, IKwStartTubeData item)
            => kwStartTubesCollectionChangedEvent.FireEvent(this, new EventArgs<KwStartTubesChangeType, IKwStartTubeData>(changeTube, item));

        #endregion

        #region KwStart types.
        /// <summary>
        /// Subscriptions are forwarded to kwStartTypesCollectionChangedEvent, which
        /// FireKwStartTypesCollectionChangedEvent raises.
        /// </summary>
        public event EventHandler<EventArgs<KwStartTypesChangeType, IKwStartTypeData>> KwStartTypesCollectionChanged
        {
            add => kwStartTypesCollectionChangedEvent.Add(value);
            remove => kwStartTypesCollectionChangedEvent.Remove(value);
        }

        IReadOnlyList<IKwStartTypeData> ISinglePatternData.KwStartTypes
            => kwStartTypes;

        [NotNull]
        internal IReadOnlyList<KwStartTypeData> KwStartTypes
            => kwStartTypes;

        /// <summary>
        /// The new type has a null owner until AddKwStartType relocates it to this pattern.
        /// </summary>
        IKwStartTypeData ISinglePatternData.CreateKwStartType()
            => new KwStartTypeData(null);

        internal KwStartTypeData CreateKwStartType()
            => new KwStartTypeData(null);

        /// <summary>
        /// The cast throws if the item is not a KwStartTypeData.
        /// </summary>
        void ISinglePatternData.AddKwStartType(IKwStartTypeData item)
            => AddKwStartType((KwStartTypeData)item);

        /// <summary>
        /// Follows the same order as AddKwStartTube: relocate, record the transaction (old null,
        /// new item), append without a duplicate check, mark modified, then notify.
        /// </summary>
        internal void AddKwStartType([NotNull] KwStartTypeData realItem)
        {
            realItem.Relocate(this);
            AddTransactionTask<KwStartTypeData>(null, realItem, KwStartTypesChangeType.Added);
            kwStartTypes.Add(realItem);
            SetModified();
            FireKwStartTypesCollectionChangedEvent(KwStartTypesChangeType.Added, realItem);
        }

        void ISinglePatternData.DeleteKwStartType(IKwStartTypeData item)
            => DeleteKwStartType((KwStartTypeData)item);

        /// <summary>
        /// Follows the same order as DeleteKwStartTube. Items not in the list are skipped silently.
        /// </summary>
        internal void DeleteKwStartType([NotNull] KwStartTypeData realItem)
        {
            if (kwStartTypes.Contains(realItem))
            {
                kwStartTypes.Remove(realItem);
                AddTransactionTask(realItem, null, KwStartTypesChangeType.Removed);
                realItem.Relocate(null);
                SetModified();
                FireKwStartTypesCollectionChangedEvent(KwStartTypesChangeType.Removed, realItem);
            }
        }

        /// <summary>
        /// Sends the change type together with the affected item, so listeners can tell additions
        /// from removals.
        /// </summary>
        private void FireKwStartTypesCollectionChangedEvent(KwStartTypesChangeType changeType, IKwStartTypeData item)
            => kwStartTypesCollectionChangedEvent.FireEvent(this, new EventArgs<KwStartTypesChangeType, IKwStartTypeData>(changeType, item));

        #endregion
    }
}
