/*
 * Wraps one line function type item for a dropdown. While IsDynamicLineFunction is set,
 * DropDownText shows a translated "auto" label instead of the item's text, while SelectedText
 * always shows the item's own text. Each setter also raises change notifications for the text
 * properties that depend on it.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeMainLineType;

namespace Phx.Components.UI.VmControls.Shape.ShapeLineAttribute
{
    public class AutoShapeLineFunctionTypeItemViewModel : BindingBase
    {
        private bool isDynamicLineFunction;
        private IShapeLineFunctionTypeItemViewModel shapeLineFunctionTypeItemViewModelModel;

        public AutoShapeLineFunctionTypeItemViewModel(IShapeLineFunctionTypeItemViewModel shapeLineFunctionTypeItemViewModel)
        {
            ShapeLineFunctionTypeItemViewModelModel = shapeLineFunctionTypeItemViewModel;
        }

        public bool IsDynamicLineFunction
        {
            get => isDynamicLineFunction;
            set
            {
                if (isDynamicLineFunction == value)
                {
                    return;
                }
                isDynamicLineFunction = value;
                OnAutoPropertyChanged();
                // DropDownText depends on this flag, so a change must be announced for it too, or
                // the dropdown would keep showing the old text.
                OnPropertyChanged(() => DropDownText);
            }
        }

        public IShapeLineFunctionTypeItemViewModel ShapeLineFunctionTypeItemViewModelModel
        {
            get => shapeLineFunctionTypeItemViewModelModel;
            set
            {
                if (shapeLineFunctionTypeItemViewModelModel == value)
                {
                    return;
                }
                shapeLineFunctionTypeItemViewModelModel = value;
                OnAutoPropertyChanged();
                // Both text properties are read from the wrapped item, so both are refreshed when
                // it is replaced.
                OnPropertyChanged(() => SelectedText);
                OnPropertyChanged(() => DropDownText);
            }
        }

        public string DropDownText
        {
            get
            {
                if (IsDynamicLineFunction)
                {
                    return Translation["ShapeLineAttribute_FunctionType_Auto"].ToString();
                }
                // Returns null when no item is wrapped.
                return ShapeLineFunctionTypeItemViewModelModel?.DisplayText;
            }
        }

        public string SelectedText => ShapeLineFunctionTypeItemViewModelModel?.DisplayText;

        /// <summary>
        /// Call after a UI language switch so the translated "auto" text and the Translation
        /// binding are read again.
        /// </summary>
        public void OnLanguageChanged()
        {
            OnPropertyChanged(() => DropDownText);
            OnPropertyChanged(() => Translation);
        }
    }
}
