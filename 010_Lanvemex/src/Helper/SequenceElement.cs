/*
 * Holds one row of the sequence editor grid as bindable properties. Each setter raises a property
 * notification and calls Parent.SetIsModified, so the owning view model knows the sequence was
 * edited. The derived values NumberAsString and MarkEnabled get their notifications from the
 * Number and UseSin setters. The cycle counter is restricted to AllCounterNames, which is rebuilt
 * on every access, and choosing anything other than "Direct" disables the factor.
 */
using System.Collections.Generic;
using System.Linq;

using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.ViewModel;

namespace Phx.Helper;

/// <summary>
/// Simple Class to pack the row data of the SequenceEditor
/// </summary>
public class SequenceElement : BindingBase
{
    private int factor;
    private string selectedCycleCounter;
    private bool factorEnabled;
    private bool useSin;
    private bool useJac;
    private bool useSet;
    private int mark;
    private int number;
    private string name;
    private string comment;
    private string commandOrder;

    /// <summary>
    /// Initializes a new instance of the <see cref="SequenceElement"/> class.
    /// </summary>
    /// <param name="parent">Owning view model</param>
    public SequenceElement(SequenceEditorDialogViewModel parent)
    {
        // Parent must be set first, because the SelectedCycleCounter setter below calls
        // Parent.SetIsModified.
        this.Parent = parent;
        // Passing "Direct" takes the setter's else branch, so a new row starts with FactorEnabled
        // true.
        this.SelectedCycleCounter = AllCounterNames.First();
    }

    /// <summary>
    /// Parent Class
    /// </summary>
    public SequenceEditorDialogViewModel Parent { get; set; }

    /// <summary>
    /// Number DataGrid Cell as Text
    /// </summary>
    public string NumberAsString => this.Number.ToString();

    /// <summary>
    /// Number DataGrid Cell
    /// </summary>
    public int Number
    {
        get => this.number;
        set
        {
            if (this.number != value)
            {
                this.number = value;
                this.OnAutoPropertyChanged(nameof(this.Number));
                this.Parent.SetIsModified();
                // NumberAsString has no backing field, so bindings on it refresh only through this
                // notification.
                this.OnPropertyChanged<string>(() => this.NumberAsString);
            }
        }
    }

    /// <summary>
    /// Name DataGrid Cell
    /// </summary>
    public string Name
    {
        get => this.name;
        set
        {
            if (this.name != value)
            {
                this.name = value;
                this.OnAutoPropertyChanged(nameof(this.Name));
                this.Parent.SetIsModified();
            }
        }
    }

    /// <summary>
    /// UseSin DataGrid Cell
    /// </summary>
    public bool UseSin
    {
        get => this.useSin;
        set
        {
            if (this.useSin != value)
            {
                this.useSin = value;
                this.OnAutoPropertyChanged(nameof(this.UseSin));
                // MarkEnabled is the negation of UseSin, so turning UseSin on disables the Mark
                // cell.
                this.OnPropertyChanged<bool>(() => this.MarkEnabled);
                this.Parent.SetIsModified();
            }
        }
    }

    /// <summary>
    /// UseJac DataGrid Cell
    /// </summary>
    public bool UseJac
    {
        get => this.useJac;
        set
        {
            if (this.useJac != value)
            {
                this.useJac = value;
                this.OnAutoPropertyChanged(nameof(this.UseJac));
                this.Parent.SetIsModified();
            }
        }
    }

    /// <summary>
    /// UseSet DataGrid Cell
    /// </summary>
    public bool UseSet
    {
        get => this.useSet;
        set
        {
            if (this.useSet != value)
            {
                this.useSet = value;
                this.OnAutoPropertyChanged(nameof(this.UseSet));
                this.Parent.SetIsModified();
            }
        }
    }

    /// <summary>
    /// Factor DataGrid Cell
    /// </summary>
    public int Factor
    {
        get => this.factor;
        set
        {
            if (this.factor != value)
            {
                this.factor = value;
                this.OnAutoPropertyChanged(nameof(this.Factor));
                this.Parent.SetIsModified();
            }
        }
    }

    /// <summary>
    /// Selected Cycle Counter DataGrid Cell
    /// </summary>
    public string SelectedCycleCounter
    {
        get => this.selectedCycleCounter;
        set
        {
            // A known counter other than the first one, such as "RS5" or "#12", disables the
            // factor. "Direct", null, or an unknown text like "foo" falls back to "Direct" with
            // the factor enabled.
            if (this.AllCounterNames.Contains(value) && value != this.AllCounterNames.First())
            {
                this.FactorEnabled = false;
                this.selectedCycleCounter = value;
            }
            else
            {
                this.FactorEnabled = true;
                this.selectedCycleCounter = this.AllCounterNames.First();
            }

            // There is no equality check here, so every assignment, even of the same value, raises
            // a notification and marks the parent modified.
            this.OnAutoPropertyChanged(nameof(this.SelectedCycleCounter));
            this.Parent.SetIsModified();
        }
    }

    /// <summary>
    /// Factor Enabled DataGrid
    /// </summary>
    public bool FactorEnabled
    {
        get => this.factorEnabled;
        set
        {
            if (this.factorEnabled != value)
            {
                // This is also driven by SelectedCycleCounter, so a counter change that flips it
                // calls SetIsModified twice, once here and once in that setter.
                this.factorEnabled = value;
                this.OnAutoPropertyChanged(nameof(this.FactorEnabled));
                this.Parent.SetIsModified();
            }
        }
    }

    /// <summary>
    ///  Mark DataGrid Cell
    /// </summary>
    public int Mark
    {
        get => this.mark;
        set
        {
            if (this.mark != value)
            {
                this.mark = value;
                this.OnAutoPropertyChanged(nameof(this.Mark));
                this.Parent.SetIsModified();
            }
        }
    }

    /// <summary>
    ///  Mark DataGrid Cell enabled state
    /// </summary>
    public bool MarkEnabled => !this.UseSin;

    /// <summary>
    ///  CommandOrder DataGrid Cell
    /// </summary>
    public string CommandOrder
    {
        get => this.commandOrder;
        set
        {
            // The comparison uses the incoming value before the ';' is appended, so setting "A"
            // when "A;" is stored still counts as a change.
            if (this.commandOrder != value)
            {
                this.commandOrder = value;
                // A non-empty order gets a trailing ';' when it has none: "A" is stored as "A;",
                // while "A;", an empty value or null stays unchanged.
                if (!string.IsNullOrEmpty(this.commandOrder) && this.commandOrder.Last() != ';')
                {
                    this.commandOrder += ";";
                }

                this.OnAutoPropertyChanged(nameof(this.CommandOrder));
                this.Parent.SetIsModified();
            }
        }
    }

    /// <summary>
    /// Comment DataGrid Cell
    /// </summary>
    public string Comment
    {
        get => this.comment;
        set
        {
            if (this.comment != value)
            {
                this.comment = value;
                this.OnAutoPropertyChanged(nameof(this.Comment));
                this.Parent.SetIsModified();
            }
        }
    }

    /// <summary>
    /// List of all possible Counter Names  
    /// </summary>
    public IEnumerable<string> AllCounterNames
    {
        get
        {
            // The list holds 139 names in a fixed order: "Direct", then RS1 to RS39, then #1 to
            // #99. "Direct" must stay first, because the counter setter and the constructor use
            // First() as the default.
            var names = new List<string> { "Direct" };
            names.AddRange(this.PossibleRsCounterNames);
            names.AddRange(this.PossibleCounterNames);
            return names;
        }
    }

    /// <summary>
    /// List of all possible Counter Names
    /// </summary>
    public List<string> PossibleCounterNames
    {
        get
        {
            var results = new List<string>();
            // The upper bound is exclusive, giving #1 through #99.
            for (int i = 1; i < 100; i++)
            {
                results.Add($"#{i}");
            }

            return results;
        }
    }

    /// <summary>
    /// List of all possible RS Counter Names
    /// </summary>
    public List<string> PossibleRsCounterNames
    {
        get
        {
            var results = new List<string>();
            // The upper bound is exclusive, giving RS1 through RS39.
            for (int i = 1; i < 40; i++)
            {
                results.Add($"RS{i}");
            }

            return results;
        }
    }
}
