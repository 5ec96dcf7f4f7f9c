namespace Phx.Components.UI.BasicControls.Enums;

/// <summary>
/// Filter applied to table contents, choosing which entries a table shows.
/// </summary>
public enum TableFilter
{
    Used,
    Own,
    Standard,
    Setup,

    // States of the setup editor that no table view stands for: a table handed one of them
    // keeps the rows it shows.
    ShowDependent,
    ShowTemplates,

    // The names the tables of other versions give the four views (each table names one of each).
    All = Used,
    AllItems = Used,
    AllValues = Used,
    BaseFilter = Used,
    Compare = Used,
    Full = Used,
    Kw = Used,
    None = Used,
    NodeGlobal = Used,
    Order = Used,
    PatternAndFirmware = Used,
    Program = Used,
    ShowSintralFunctionsOnly = Used,
    UsedItems = Used,
    AllOfTable = Own,
    CurrentPattern = Own,
    CustomerStatus = Own,
    Group = Own,
    MachineBaseOnly = Own,
    NodeSegment = Own,
    OwnItems = Own,
    OwnOnly = Own,
    Owner = Own,
    Pattern = Own,
    PatternItemsOnly = Own,
    ProgramExtended = Own,
    ShowAll = Own,
    Sintral = Own,
    User = Own,
    UserFilter = Own,
    WorkingValues = Own,
    Firmware = Standard,
    FirmwareFilter = Standard,
    FirmwareItems = Standard,
    FirmwareOnly = Standard,
    FirmwareParameter = Standard,
    FirmwareValues = Standard,
    OnlyFirmware = Standard,
    ShowNotUsedInProjectOnly = Standard,
    ItemsFilterSetup = Setup,
    NotUsed = Setup,
    NpMmValue = Setup,
    SetupFilter = Setup,
    SetupItems = Setup,
    SetupValues = Setup,
    ShowUsedInProjectOnly = Setup,
    Types = Setup
}
