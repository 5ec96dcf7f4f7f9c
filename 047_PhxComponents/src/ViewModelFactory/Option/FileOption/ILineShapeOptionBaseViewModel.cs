namespace Phx.Components.ViewModelFactory.Option.FileOption;

/// <summary>
/// The file options that the line shape and the Kw line shape windows share; the line shape main
/// window base holds either as this contract.
/// </summary>
public interface ILineShapeOptionBaseViewModel : IFileOptionBaseViewModel
{
}
