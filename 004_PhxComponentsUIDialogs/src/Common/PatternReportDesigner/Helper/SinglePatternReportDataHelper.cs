using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnToColorAssignmentRef;

namespace Phx.Components.UI.Dialogs.Common.PatternReportDesigner.Helper.SinglePatternReportDataHelper
{
    /// <summary>
    /// The yarn carrier entries of the pattern report's YG section (written here; no file declared
    /// it): the carrier's picture and its yarn, read as the yarn carrier PDF report
    /// (<c>CreateYcReport</c>) reads them.
    /// </summary>
    public static class SinglePatternReportDataHelper
    {
        /// <summary>
        /// The carrier type's icon as PNG bytes, 28 x 28 pixels, with the icons the yarn carrier PDF
        /// report shows for each type.
        /// </summary>
        public static byte[] GetYarnCarrierImage(ITableItemYcViewModel yc, ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            string iconKey = yc.YarnCarrierType switch
            {
                YcType.Intarsia1 => "YarnCarrierIntarsia28",
                YcType.Intarsia2 => "YarnCarrierIntarsia32",
                YcType.Autarkic => "YarnCarrierAutarc32",
                _ => "YarnCarrierNormal32"
            };
            BitmapSource bitmapSource = ImageLibrary.LoadDrawingBrush(iconKey, false).CreateBitmap(28, 28, true);
            PngBitmapEncoder encoder = new();
            encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
            using MemoryStream stream = new();
            encoder.Save(stream);
            return stream.ToArray();
        }

        /// <summary>
        /// The yarn of the carrier's colour assignment: the fields of its first yarn and, in
        /// <see cref="YarnData.YarnDataString"/>, one line per yarn ("2x unit 40 f1 | description |
        /// composition | producer", "-" for an empty text); a colour with sub items (groups) lists
        /// each group's yarn, tagged G1, G2, ... by its place. Without an assignment the data stays
        /// empty.
        /// </summary>
        public static YarnData GetYarnData(ISinglePatternDataViewModel singlePatternDataViewModel, ITableItemYarnToColorAssignmentViewModel assignment,
            ITableYarnToColorAssignmentViewModel assignmentTable, ITableItemYcViewModel yc)
        {
            YarnData yarnData = new();
            if (assignment == null)
            {
                return yarnData;
            }

            List<ITableItemYarnToColorAssignmentViewModel> groups = assignmentTable.Items
                .Where(item => item.MainIndex == assignment.MainIndex && item.IsSubItem)
                .ToList();
            bool isGroup = groups.Count != 0;
            if (!isGroup)
            {
                groups.Add(assignment);
            }

            var yarns = singlePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.TableYarnViewModel.Items;
            List<string> lines = new();
            int counter = 1;
            foreach (ITableItemYarnToColorAssignmentViewModel group in groups)
            {
                var yarn = group.YarnKey.Key != 0 ? yarns.FirstOrDefault(item => item.Key.Key == group.YarnKey.Key) : null;
                if (yarn != null)
                {
                    if (lines.Count == 0)
                    {
                        yarnData.Description = yarn.Description;
                        yarnData.ThreadCount = group.ThreadCount;
                        yarnData.QualityUnit = yarn.QualityUnit.ToString();
                        yarnData.Quality = yarn.Quality;
                        yarnData.ThreadsInYarn = yarn.ThreadsInYarn;
                        yarnData.Composition = yarn.Composition;
                        yarnData.Producer = yarn.Producer;
                    }

                    lines.Add((isGroup ? $"G{counter} | " : string.Empty)
                              + $"{group.ThreadCount}x {yarn.QualityUnit} {yarn.Quality} f{yarn.ThreadsInYarn}"
                              + " | " + (string.IsNullOrEmpty(yarn.Description) ? "-" : yarn.Description)
                              + " | " + (string.IsNullOrEmpty(yarn.Composition) ? "-" : yarn.Composition)
                              + " | " + (string.IsNullOrEmpty(yarn.Producer) ? "-" : yarn.Producer));
                }

                counter++;
            }

            yarnData.YarnDataString = string.Join("\n", lines);
            return yarnData;
        }
    }
}
