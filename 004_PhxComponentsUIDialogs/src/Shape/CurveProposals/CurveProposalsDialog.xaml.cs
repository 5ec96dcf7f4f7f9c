using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Translation;

namespace Phx.Components.UI.Dialogs.Shape.CurveProposals
{
    /// <summary>
    /// Picks one of the curve proposals of a shape line (declared nowhere; written from its
    /// caller, the curve parameter popup, which takes SelectedCurve when the dialog was closed
    /// with OK). Each proposal is drawn through its base points from the line's start (rows
    /// upwards); the first one is selected at first. The line's location and the hand knitting mode
    /// change nothing in this drawing (the base points carry the line's direction).
    /// </summary>
    public partial class CurveProposalsDialog : DialogBase, ICurveProposalsDialog
    {
        private CurveProposalsDialogViewModel viewModel;

        public CurveProposalsDialog()
        {
            InitializeComponent();
        }

        public KeyValuePair<IList<ILineObject>, IList<Position<int>>> SelectedCurve => viewModel?.SelectedProposal?.Curve ?? default;

        public void Init(IList<KeyValuePair<IList<ILineObject>, IList<Position<int>>>> curveProposals, LineLocation lineLocation, bool isHandKnittingMode)
        {
            viewModel = new CurveProposalsDialogViewModel(curveProposals);
            DataContext = viewModel;
            InitViewModel();
        }
    }

    public class CurveProposalsDialogViewModel : DialogViewModelBase
    {
        private CurveProposal selectedProposal;

        public CurveProposalsDialogViewModel(IList<KeyValuePair<IList<ILineObject>, IList<Position<int>>>> curveProposals)
        {
            // Key chosen in the family of the dialog titles (Dialogs_PropertyDialog_Title).
            Title = TranslationManager.Translation["Dialogs_CurveProposalsDialog_Title"].ToString();
            Proposals = curveProposals.Select(curve => new CurveProposal(curve)).ToList();
            selectedProposal = Proposals.FirstOrDefault();
        }

        public IReadOnlyList<CurveProposal> Proposals { get; }

        public CurveProposal SelectedProposal
        {
            get => selectedProposal;
            set
            {
                if (selectedProposal != value)
                {
                    selectedProposal = value;
                    OnAutoPropertyChanged();
                }
            }
        }
    }

    /// <summary>
    /// One curve proposal and the line through its base points (y upwards, as rows are knitted).
    /// </summary>
    public class CurveProposal
    {
        public CurveProposal(KeyValuePair<IList<ILineObject>, IList<Position<int>>> curve)
        {
            Curve = curve;
            Points = new PointCollection(new[] { new Point(0, 0) }.Concat(curve.Value.Select(position => new Point(position.X, -position.Y))));
        }

        public KeyValuePair<IList<ILineObject>, IList<Position<int>>> Curve { get; }

        public PointCollection Points { get; }
    }
}
