using System;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using System.Collections.ObjectModel;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Linq.Expressions;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning
{
    /// <summary>
    /// Definiert die View-Modell Klasse für Tabellen Beschreibungen und erweitert diese um direkte Zugriffe auf die jeweils gekoppelten Elemente im UI, im spezifischen Fall auf alle Elemente vom Typ
    /// "ITableControlDimensioningViewModel" sowie deren Ableitungen.<br />
    /// Sollten von durchzuführenden Änderungen Sprachressourcen betroffen sein, folgen Sie bitte den Hinweisen zur Lokalisierung:<br />
    /// "../0.Entwicklungsrichtlinien/Lokalisierung"
    /// </summary>
    public interface ITableControlDimensioningViewModel : ITableRefBaseViewModel<ITableRefControlDimensioning, ITableItemRefControlDimensioning,
        ITableItemControlDimensioningViewModel>
    {
    }
}
