/*
 * Holds one grid cell's position, column name and value, serialized with Newtonsoft.Json under
 * fixed property names.
 */
using System;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid;

public sealed class DataGridClipboardInfo
{
    [JsonProperty("PosY")]
    public int PosY { get; set; }

    [JsonProperty("PosX")]
    public int PosX { get; set; }

    [JsonProperty("ColumnName")]
    [NotNull]
    public string ColumnName { get; set; } = string.Empty;

    [JsonProperty("Value"), CanBeNull]
    public object Value { get; set; }

    /// <summary>
    /// Computed from Value on each read and left out of JSON, so it is null whenever Value is null.
    /// </summary>
    [JsonIgnore, CanBeNull]
    public Type Type => Value?.GetType();
}
