/*
 * Wraps one grading configuration model for UI binding. Reads pass straight through to the model,
 * and writes run inside a default change-value transaction. The view model raises PropertyChanged
 * only when the model's Changed event reports which property changed, and it forwards that event
 * to its own ItemChanged listeners. The constructor subscribes to the model, so Cleanup has to be
 * called to unsubscribe and drop the listeners.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading
{
    public class GradingConfigurationViewModel : BindingBase, IGradingConfigurationViewModel
    {
        /// <summary>
        /// ItemChanged subscribers are kept in a UiWeakEvent rather than a plain delegate field,
        /// and Cleanup clears them all.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        public GradingConfigurationViewModel(GradingDataViewModel parentViewModel, IGradingConfiguration gradingConfiguration)
        {
            ParentViewModel = parentViewModel;
            GradingConfiguration = gradingConfiguration;

            // The model's event holds a reference to this view model until Cleanup removes the
            // handler.
            GradingConfiguration.Changed += OnGradingDefinitionChanged;
        }

        public FabricType FabricType
        {
            get
            {
                return GradingConfiguration.FabricType;
            }
            set
            {
                // An equal value returns here, so no transaction is opened for a write that
                // changes nothing.
                if (FabricType == value)
                {
                    return;
                }

                // The setter raises no notification itself; the UI learns of the change only when
                // the model raises Changed and OnGradingDefinitionChanged runs.
                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                                                        () => GradingConfiguration.FabricType = value);
            }
        }

        public IGradingConfiguration GradingConfiguration { get; }

        public Guid ShapeId
        {
            get
            {
                return GradingConfiguration.ShapeId;
            }
            set
            {
                if (ShapeId == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                                                        () => GradingConfiguration.ShapeId = value);
            }
        }

        /// <summary>
        /// No setter exists, so this value changes only in the model, and the
        /// ShapeTypeControlValues case below reports it.
        /// </summary>
        public IEnumerable<KeyValuePair<Guid, Guid>> ShapeTypeControlValues
        {
            get
            {
                return GradingConfiguration.ShapeTypeControlValues;
            }
        }

        internal GradingDataViewModel ParentViewModel { get; }

        public void Cleanup()
        {
            GradingConfiguration.Changed -= OnGradingDefinitionChanged;
            itemChangedUiWeakEvent.Clear();
        }

        public event EventHandler<EventArgs<GradingConfigurationProperties>> ItemChanged
        {
            add
            {
                itemChangedUiWeakEvent.Add(value);
            }
            remove
            {
                itemChangedUiWeakEvent.Remove(value);
            }
        }

        public void ChangeLanguage()
        {
            // A language switch re-notifies only Translation, because no other property here
            // depends on the language.
            OnPropertyChanged(() => Translation);
        }

        private void OnGradingDefinitionChanged(object sender, EventArgs<GradingConfigurationProperties> e)
        {
            // Any argument not listed raises no property notification but still reaches
            // ItemChanged listeners below.
            switch (e.Argument)
            {
                case GradingConfigurationProperties.FabricType:
                    OnPropertyChanged(() => FabricType);
                    break;
                case GradingConfigurationProperties.ShapeId:
                    OnPropertyChanged(() => ShapeId);
                    break;
                case GradingConfigurationProperties.ShapeTypeControlValues:
                    OnPropertyChanged(() => ShapeTypeControlValues);
                    break;
            }

            itemChangedUiWeakEvent.FireEvent(this, e);
        }
    }
}
