namespace Phx.Components.UI.GksViews.Common.ViewModels
{
    using ActiproSoftware.Windows.Controls.PropertyGrid.Editors;
    using ActiproSoftware.Windows.Controls.Ribbon.Input;
    using ActiproSoftware.Windows.Controls.Ribbon.Input.Commands;
    using ActiproSoftware.Windows.Data;
    using GongSolutions.Wpf.DragDrop;
    using Microsoft.Win32;
    using Phx.Components.Business;
    using Phx.Components.Business.Grading;
    using Phx.Components.Data;
    using Phx.Components.Data.Grading;
    using Phx.Components.Data.RfidData;
    using Phx.Components.Infrastructure;
    using Phx.Components.UI.ApplicationService;
    using Phx.Components.UI.BackgroundTaskAgent;
    using Phx.Components.UI.BasicControls;
    using Phx.Components.UI.BasicControls.ActionCommands;
    using Phx.Components.UI.BasicControls.BaseClasses;
    using Phx.Components.UI.BasicControls.Contracts;
    using Phx.Components.UI.BasicControls.Converter;
    using Phx.Components.UI.BasicControls.Extensions;
    using Phx.Components.UI.BasicControls.Helpers;
    using Phx.Components.UI.BasicControls.IO.FileDialogs;
    using Phx.Components.UI.BasicControls.Services;
    using Phx.Components.UI.GksViews.Common.Interfaces;
    using Phx.Components.UI.GksViews.Common.ViewModels.Draft;
    using Phx.Components.VectorizedGraphicsFactory.Service;
    using Phx.Components.ViewModelFactory;
    using Phx.Components.ViewModelFactory.Draft;
    using Phx.Components.ViewModelFactory.Option.ViewOption.Grading;
    using Phx.Components.ViewModelFactory.Option.ViewOption.Shape;
    using Phx.Components.ViewModelFactory.Option.ViewOption.Yarn;
    using Phx.Components.ViewModelFactory.PatternProject;
    using Phx.Components.ViewModelFactory.PatternProject.Kgv;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.DimensionType;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingBigStep;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingSmallStep;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingYarnArea;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Mirror;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.SingleShapeType;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.SingleShapeType.Elements.KnittingPoint;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.SingleShapeType.Elements.KnittingPoint.Yarn.StructuredYarns.ScreenYarn;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.SingleShapeType.Elements.KnittingPoint.Yarn.StructuredYarns.ScreenYarn.Repetition;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.SingleShapeType.Elements.KnittingPoint.Yarn.StructuredYarns.SoftKnitYarn.Arrow;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.SingleShapeType.Elements.KnittingPoint.Yarn.StructuredYarns.SoftKnitYarn.TechnicalSequence;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.WorkingRange;
    using Phx.Components.ViewModelFactory.UserCommands;
    using Phx.Components.ViewModelFactory.ViewInterface.FabricPiece;
    using Phx.Components.ViewModelFactory.ViewInterface.ShapeElement;
    using Phx.Components.ViewModelFactory.ViewInterface.SvgImage;
    using Phx.Components.ViewModelFactory.ViewInterface.WorkingRange;
    using Phx.Diagnostics;
    using Phx.Extensions;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Resources;
    using System.Windows;
    using System.Windows.Controls;
    using IE = System.Collections.IEnumerable;
    using IO = System.IO;
    using UTL = Phx.Components.UI.BasicControls.Utilities;
    /// <summary>
    /// Contains the basic ViewModel of a Gks view. It should contain non-view specific features.
    /// </summary>
    /// <seealso cref="Phx.Components.UI.BasicControls.BaseClasses.ViewModelBase" />
    /// <seealso cref="Phx.Components.Infrastructure.IEventAggregatorConsumer{Phx.Components.Data.GksTemplateChangeMessage}" />
    /// <seealso cref="Phx.Components.Infrastructure.IEventAggregatorConsumer{Phx.Components.Data.TransactionChangedMessage}" />
    /// <seealso cref="Phx.Components.UI.GksViews.Common.Interfaces.IFocuslessKeyboardEventReceiver" />
    public abstract partial class GksViewViewModelBase : ViewModelBase,
        IEventAggregatorConsumer<GksTemplateChangeMessage>,
        IEventAggregatorConsumer<TransactionChangedMessage>,
        IFocuslessKeyboardEventReceiver,
        IHotkeyConfigurationGksViewViewModel,
        IHotKeyMouseOverClient
    {
    }
}
