/*
 * Presents one display-parameter entry to a view, backed by an
 * IRasterViewDisplayParameterEntryViewModel and the DisplayParameterControlViewModel that owns the
 * list. The constructor asks the parent whether the entry is active and subscribes to the entry's
 * Changed event. It then picks icon resource names, a flag or a "#n" label by the entry's Id. The
 * foreground, background and middle-horizontal properties resolve the entry's stored values into
 * matching items from the parent's option collections. Activation is decided by the parent:
 * setting IsActive to true forwards to SetCurrentDisplayParameter, UpdateActiveStatus reads the
 * result back, and Cleanup removes the event handler.
 */
using System;
using System.Linq;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageBackgroundMode;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageControlDataKind;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageForegroundMode;

namespace Phx.Components.UI.RasterViews.ViewModels.Options.DisplayParameter
{
    public class DisplayParameterItemViewModel : BindingBase, ICleanup
    {
        #region Private fields

        /// <summary>
        /// Cached answer of the parent's IsDisplayParameterActive; written only in the constructor
        /// and UpdateActiveStatus, never by the IsActive setter.
        /// </summary>
        private bool isActive;
        /// <summary>
        /// These flags are set from the entry Id in the constructor and otherwise only through
        /// their setters, which raise a change notification only when the value differs.
        /// </summary>
        private bool isBackgroundAndForegroundDisabled;
        private bool isBackgroundPatternColorAndForegroundDisabled;

        private bool isStitchLengthGroupItem;

        #endregion Private fields

        /// <summary>
        /// ParentViewModel must be assigned before the active check below reads it. The Id
        /// comparisons run in order and the first match wins, so at most one branch applies.
        /// </summary>
        public DisplayParameterItemViewModel(
            DisplayParameterControlViewModel parentViewModel, IRasterViewDisplayParameterEntryViewModel item)
        {
            Id = item.Id;
            ParentViewModel = parentViewModel;

            // Set through the field rather than IsActive, so construction does not call
            // SetCurrentDisplayParameter on the parent.
            this.isActive = this.ParentViewModel.IsDisplayParameterActive(item);

            RasterViewDisplayParameterEntryViewModel = item;
            // This handler keeps the item reachable from the entry until Cleanup removes it.
            RasterViewDisplayParameterEntryViewModel.Changed += OnEntryChanged;

            #region Special handling for default entries (need special handling in XAML)

            // Each built-in id gets a pair of resource key names, with the _White variant used as
            // the active one; ids not listed here leave both keys and DisplayName null.
            if (Id == SymbolViewDisplayParameterDefaultOption.YarnColorsId)
            {
                ActiveBrushResource = "YarnColorWithSymbol16_White";
                InActiveBrushResource = "YarnColorWithSymbol16";
            }
            else if (Id == SymbolViewDisplayParameterDefaultOption.StitchLengthId)
            {
                ActiveBrushResource = "ShowStitchLengthColors16_White";
                InActiveBrushResource = "ShowStitchLengthColors16";
            }
            else if (Id == SymbolViewDisplayParameterDefaultOption.KnittingElementColorsId)
            {
                ActiveBrushResource = "KnittingElement16_White";
                InActiveBrushResource = "KnittingElement16";
            }
            else if (Id == SymbolViewDisplayParameterDefaultOption.YarnCarrierColorsId)
            {
                ActiveBrushResource = "YarnCarrierNormal16_White";
                InActiveBrushResource = "YarnCarrierNormal16";
            }
            else if (Id == SymbolViewDisplayParameterDefaultOption.StitchLengthGroupId)
            {
                // Besides the icons, these three ids also turn on a flag the view can bind to.
                IsStitchLengthGroupItem = true;
                ActiveBrushResource = "CorrectionStitchLengthGroup16_White";
                InActiveBrushResource = "CorrectionStitchLengthGroup16";
            }
            else if (Id == SymbolViewDisplayParameterDefaultOption.BackgroundAndForegroundDisabled)
            {
                IsBackgroundAndForegroundDisabled = true;
                ActiveBrushResource = "KexInvalid16_White";
                InActiveBrushResource = "KexInvalid16";
            }
            else if (Id == SymbolViewDisplayParameterDefaultOption.BackgroundPatternColorAndForegroundDisabled)
            {
                IsBackgroundPatternColorAndForegroundDisabled = true;
                ActiveBrushResource = "YarnColor16_White";
                InActiveBrushResource = "YarnColor16";
            }
            else if (Id == SymbolViewDisplayParameterDefaultOption.UserDefinitionId1)
            {
                // User-defined slots get a short label instead of icons, so their brush resource
                // keys stay null.
                DisplayName = "#1";
            }
            else if (Id == SymbolViewDisplayParameterDefaultOption.UserDefinitionId2)
            {
                DisplayName = "#2";
            }
            else if (Id == SymbolViewDisplayParameterDefaultOption.UserDefinitionId3)
            {
                DisplayName = "#3";
            }
            else if (Id == SymbolViewDisplayParameterDefaultOption.UserDefinitionId4)
            {
                DisplayName = "#4";
            }
            else if (Id == SymbolViewDisplayParameterDefaultOption.UserDefinitionId5)
            {
                DisplayName = "#5";
            }
            #endregion
        }

        #region Public properties

        public string ActiveBrushResource { get; }

        /// <summary>
        /// Recomputed on each read by matching the entry's Background value against the parent's
        /// background mode items, and null when nothing matches. It raises no change notification
        /// of its own.
        /// </summary>
        public IRasterImageBackgroundModeItemViewModel? BackgroundModeItemViewModel
        {
            get
            {
                return ParentViewModel.RasterImageBackgroundModeViewModel.Items
                    .FirstOrDefault(itm => itm.Value == RasterViewDisplayParameterEntryViewModel.Background);
            }
        }

        public string? DisplayName { get; }

        /// <summary>
        /// Same lookup as BackgroundModeItemViewModel, run against the foreground mode items and
        /// the entry's Foreground value.
        /// </summary>
        public IRasterViewImageForegroundModeItemViewModel? ForegroundModeItemViewModel
        {
            get
            {
                return ParentViewModel.RasterViewImageForegroundModeViewModel.Items
                    .FirstOrDefault(itm => itm.Value == RasterViewDisplayParameterEntryViewModel.Foreground);
            }
        }

        public Guid Id { get; }

        public string InActiveBrushResource { get; }

        /// <summary>
        /// Setting true asks the parent to make this the current parameter, while setting false
        /// only raises the notification. Neither writes the field, so a binding rereads the value
        /// the parent last reported, which changes only after UpdateActiveStatus.
        /// </summary>
        public bool IsActive
        {
            get => this.isActive;
            set
            {
                if (this.isActive != value)
                {
                    if (value)
                    {
                        ParentViewModel.SetCurrentDisplayParameter(this);
                    }
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsBackgroundAndForegroundDisabled
        {
            get => this.isBackgroundAndForegroundDisabled;
            set
            {
                if (IsBackgroundAndForegroundDisabled != value)
                {
                    this.isBackgroundAndForegroundDisabled = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsBackgroundPatternColorAndForegroundDisabled
        {
            get => this.isBackgroundPatternColorAndForegroundDisabled;
            set
            {
                if (this.isBackgroundPatternColorAndForegroundDisabled != value)
                {
                    this.isBackgroundPatternColorAndForegroundDisabled = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is stitch length group item.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is stitch length group item; otherwise, <c>false</c>.
        /// </value>
        public bool IsStitchLengthGroupItem
        {
            get => this.isStitchLengthGroupItem;
            set
            {
                if (IsStitchLengthGroupItem != value)
                {
                    this.isStitchLengthGroupItem = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Read through from the entry on each access; no notification is raised when the entry's
        /// value changes.
        /// </summary>
        public bool IsUserDefined
        {
            get { return RasterViewDisplayParameterEntryViewModel.IsUserDefined; }
        }

        /// <summary>
        /// Matches the entry's MiddleHorizontal value against the parent's control data kind items,
        /// and is null when none match.
        /// </summary>
        public IRasterImageControlDataKindItemViewModel? MiddleHorizontalModeItemViewModel
        {
            get
            {
                return ParentViewModel.RasterImageControlDataKindViewModel.Items
                    .FirstOrDefault(itm => itm.Value == RasterViewDisplayParameterEntryViewModel.MiddleHorizontal);
            }
        }

        public DisplayParameterControlViewModel ParentViewModel { get; }

        public IRasterViewDisplayParameterEntryViewModel RasterViewDisplayParameterEntryViewModel { get; }

        #endregion Public properties

        #region Public methods

        /// <summary>
        /// Must be called when the item is discarded, pairing with the subscription made in the
        /// constructor.
        /// </summary>
        public void Cleanup()
        {
            RasterViewDisplayParameterEntryViewModel.Changed -= OnEntryChanged;
        }

        /// <summary>
        /// Re-queries the parent and writes the field directly, bypassing the setter so
        /// SetCurrentDisplayParameter is not called. It then notifies bindings of IsActive even if
        /// the value is unchanged.
        /// </summary>
        public void UpdateActiveStatus()
        {
            this.isActive = this.ParentViewModel.IsDisplayParameterActive(RasterViewDisplayParameterEntryViewModel);
            OnPropertyChanged(() => IsActive);
        }

        #endregion Public methods

        #region Private methods

        private void OnEntryChanged(object? sender, EventArgs<RasterViewDisplayParameterEntryProperties> e)
        {
            switch (e.Argument)
            {
                // case RasterViewDisplayParameterEntryProperties.ForegroundMode: (other version)
                    // OnPropertyChanged(() => ForegroundModeItemViewModel);
                    // break;

                // case RasterViewDisplayParameterEntryProperties.MiddleHorizontalMode: (other version)
                    // OnPropertyChanged(() => MiddleHorizontalModeItemViewModel);
                    // break;

                // case RasterViewDisplayParameterEntryProperties.BackgroundMode: (other version)
                    // OnPropertyChanged(() => BackgroundModeItemViewModel);
                    // break;
            }
        }

        #endregion Private methods
    }
}
