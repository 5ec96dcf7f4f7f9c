/*
 * Pairs a source color found in an image with the pattern color it is mapped to, as a bindable row
 * for lists and data grids. Changing the target color re-raises every property derived from it.
 * Setting the target key or the data-grid needle state asks the parent view model to rerun
 * ColorAllocation. Serialization stores only the two colors, so a deserialized item has no parent
 * until UpdateParentViewModel is called. Equality depends only on the two colors.
 */
using Phx.Components.Business.TypeDefinition;
using Phx.Components.Data;
using Phx.Components.Tools.ImageImport;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.Tools.ImageImport.Type
{
    [Serializable]
    public class SummarizationColorItem : BindingBase, ISerializable, ILanvemexCloneable<SummarizationColorItem>, IEquatable<SummarizationColorItem>, IEqualityComparer<SummarizationColorItem>
    {
        public SummarizationColorItem()
        {
        }
        public SummarizationColorItem(ImageImportViewModel parentViewModel, SourceColor sourceColor, PatternColor targetColor)
        {
            ParentViewModel = parentViewModel;
            SourceColor = sourceColor;
            TargetColor = targetColor;
        }

        [XmlIgnore]
        public ImageImportViewModel ParentViewModel { get; private set; }

        /// <summary>
        /// Deserialization restores only the two colors; ParentViewModel stays null and selection
        /// is reset, so the caller must reattach a parent before the key or data-grid setters are
        /// used.
        /// </summary>
        protected SummarizationColorItem(SerializationInfo info, StreamingContext context)
        {
            SourceColor = (SourceColor)info.GetValue(nameof(SourceColor), typeof(SourceColor));
            TargetColor = (PatternColor)info.GetValue(nameof(TargetColor), typeof(PatternColor));
            isSelected = false;
        }

        private SourceColor sourceColor;
        public SourceColor SourceColor
        {
            get => sourceColor;
            set
            {
                // Assigning the same value raises nothing, which avoids redundant change
                // notifications in bound grids.
                if (sourceColor == value) return;


                sourceColor = value;

                // The sort index and tooltip are read from sourceColor, so they are re-raised
                // along with it.
                OnPropertyChanged(() => SourceColor);
                OnPropertyChanged(() => SouceColorSortIndex);
                OnPropertyChanged(() => SourceTooltip);
            }
        }

        private PatternColor targetColor;
        public PatternColor TargetColor
        {
            get => targetColor;
            set
            {
                // A null target is ignored and the old color is kept, so the getters below that
                // read targetColor can rely on it once it has been set.
                if (targetColor == value || value == null)
                {
                    return;
                }
                targetColor = value;

                OnPropertyChanged(() => TargetColor);
                OnPropertyChanged(() => TargetColorKey);
                OnPropertyChanged(() => TargetColorSortIndex);
                OnPropertyChanged(() => TargetTooltip);
                OnPropertyChanged(() => NeedleAssignmentState);
                OnPropertyChanged(() => NeedleAssignmentStateTooltip);
            }
        }

        /// <summary>
        /// The getter reads the key of the current target. The setter resolves the pattern color
        /// whose Key.Key matches among the parent's TargetColors. If none matches, FirstOrDefault
        /// yields null, which the TargetColor setter ignores, yet ColorAllocation still runs.
        /// Without a parent the assignment is dropped.
        /// </summary>
        [XmlIgnore]
        public Key16 TargetColorKey
        {
            get => targetColor.Key;
            set
            {
                if (ParentViewModel?.ColorAllocationSettingsViewModel != null)
                {
                    var matchingPatternColor = ParentViewModel.ColorAllocationSettingsViewModel.TargetColors.FirstOrDefault(itm => itm.Key.Key == value.Key);
                    TargetColor = matchingPatternColor;
                    ParentViewModel.ColorAllocation();
                }
            }
        }

        /// <summary>
        /// The state is stored on the TargetColor object, not on this item, so it follows whatever
        /// pattern color is currently assigned.
        /// </summary>
        public NeedleAssignmentState NeedleAssignmentState
        {
            get => TargetColor.NeedleState;
            set
            {
                if (TargetColor.NeedleState != value)
                {
                    TargetColor.NeedleState = value;
                    OnAutoPropertyChanged();
                    OnPropertyChanged(() => NeedleAssignmentStateTooltip);
                    OnPropertyChanged(() => NeedleAssignmentStateForDataGrid);
                }
            }
        }

        /// <summary>
        /// Same value as NeedleAssignmentState, but a change made through the grid also reruns
        /// ColorAllocation; this needs ParentViewModel to be set, because it is called without a
        /// null check.
        /// </summary>
        [XmlIgnore]
        public NeedleAssignmentState NeedleAssignmentStateForDataGrid
        {
            get => NeedleAssignmentState;
            set
            {
                if (NeedleAssignmentState != value)
                {
                    NeedleAssignmentState = value;
                    ParentViewModel.ColorAllocation();
                }
            }
        }

        /// <summary>
        /// A new list is built on every read, offering only these three states as choices.
        /// </summary>
        [XmlIgnore]
        public List<NeedleAssignmentState> NeedleAssignmentStateValues => new List<NeedleAssignmentState>
        {
            NeedleAssignmentState.NoSeam,
            NeedleAssignmentState.NoStitch,
            NeedleAssignmentState.SeamWithoutEmbroidery
        };

        /// <summary>
        /// Selection is UI state only; it is neither serialized nor compared in Equals.
        /// </summary>
        private bool isSelected;
        [XmlIgnore]
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged(() => IsSelected);
                }
            }
        }

        [XmlIgnore]
        public string SourceTooltip => sourceColor.TooltipText;

        [XmlIgnore]
        public string TargetTooltip => targetColor.TooltipText;

        [XmlIgnore]
        public string NeedleAssignmentStateTooltip => targetColor.NeedleStateTooltipText;

        [XmlIgnore]
        public int SouceColorSortIndex => sourceColor.SortIndex;

        [XmlIgnore]
        public int TargetColorSortIndex => targetColor.SortIndex;

        [XmlIgnore]
        public int NeedleAssignmentStateSortIndex => targetColor.NeedleStateSortIndex;

        /// <summary>
        /// Writes only the two colors, under the same names the deserialization constructor reads
        /// back.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(TargetColor), TargetColor);
            info.AddValue(nameof(SourceColor), SourceColor);
        }

        /// <summary>
        /// Clones both colors but shares the same ParentViewModel, and copies the selection flag
        /// through the public setter, so a change notification may be raised.
        /// </summary>
        public SummarizationColorItem LanvemexClone()
        {
            return new SummarizationColorItem(ParentViewModel, sourceColor.LanvemexClone(), targetColor.LanvemexClone())
            {
                IsSelected = isSelected
            };
        }

        /// <summary>
        /// Items with equal source and target colors are equal regardless of parent or selection.
        /// </summary>
        public bool Equals(SummarizationColorItem other)
        {
            return (object)other != null && sourceColor.Equals(other.SourceColor) && targetColor.Equals(other.TargetColor);
        }

        /// <summary>
        /// Delegates to the instance Equals, so x must not be null.
        /// </summary>
        public bool Equals(SummarizationColorItem x, SummarizationColorItem y)
        {
            return x.Equals(y);
        }

        public int GetHashCode(SummarizationColorItem obj)
        {
            return obj.GetHashCode();
        }

        /// <summary>
        /// A constant hash stays consistent with Equals even though both colors can be reassigned.
        /// In hash-based collections every item falls into one bucket, so lookups are decided by
        /// Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return int.MaxValue;
        }

        /// <summary>
        /// Reattaches the owning view model, for example after deserialization, where it is not
        /// restored.
        /// </summary>
        public void UpdateParentViewModel(ImageImportViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
        }
    }
}
