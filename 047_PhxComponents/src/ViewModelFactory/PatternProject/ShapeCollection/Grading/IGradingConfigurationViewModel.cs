/*
 * Declares the grading configuration for one shape: the shape id and fabric type are settable, and
 * ItemChanged reports changes. ShapeTypeControlValues yields Guid pairs and is annotated NotNull,
 * so it can be enumerated without a null check.
 */
using JetBrains.Annotations;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.ViewModelFactory.Base;

using System;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;

public interface IGradingConfigurationViewModel : IRepositoryBindingBase
{
    event EventHandler<EventArgs<GradingConfigurationProperties>> ItemChanged;

    Guid ShapeId { get; set; }

    FabricType FabricType { get; set; }

    IGradingConfiguration GradingConfiguration { get; }

    [NotNull]
    IEnumerable<KeyValuePair<Guid, Guid>> ShapeTypeControlValues { get; }
}
