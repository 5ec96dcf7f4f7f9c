/*
 * Gives scripts operations on a single pattern whose view model sits in Automation.DataPool under
 * the Guid passed to the constructor, and looks that view model up again on every access. The
 * technic steps build on each other: RunTechnic produces technic state, CreateSintral needs that
 * state to be complete and valid, and ExtractSintral writes the result to a folder.
 * RunTechnicAndSintral chains all three. The other operations edit the design state directly
 * (image import, transparency marking, stitch length tables), assign color arrangements that are
 * located by a depth-first folder search of the local depot, or render the fabric to front and
 * back image files through the native view.
 */
using Cps.Scripting;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Native;
using Phx.Components.Native.Types;
using Phx.Components.Technic;
using Phx.Components.UI.ApplicationService;
using System;
using System.IO;
using System.Linq;

namespace Cps.Scripting
{
    /// <summary>
    /// Pattern automation
    /// </summary>
    class PatternAutomation : Scripting.IPatternAutomation
    {
        /// <summary>
        /// Pool key only; members that check for null return a neutral value when the entry is
        /// missing, but several others dereference the view model directly.
        /// </summary>
        private readonly Guid id;
        internal PatternAutomation(System.Guid id) => this.id = id;
        string Scripting.IAutomationBase.Help() => Scripting.Automation.HelpByRefelection<IPatternAutomation>();

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string? Scripting.IPatternAutomation.Name
        {
            // Null when the pool entry is missing or is not a single-pattern view model; the
            // setter then does nothing.
            get => SinglePatternDataViewModel?.Name;
            set
            {
                if (SinglePatternDataViewModel != null)
                    this.SinglePatternDataViewModel.Name = value;
            }
        }

        /// <summary>
        /// Gets the nr of rows.
        /// </summary>
        /// <value>
        /// The nr of rows.
        /// </value>
        int Scripting.IPatternAutomation.NrOfRows => this.SinglePatternDataViewModel?.DesignState.NrOfRows ?? -1;

        /// <summary>
        /// Gets the view model.
        /// </summary>
        /// <value>
        /// The view model.
        /// </value>
        private Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.ISinglePatternDataViewModel? SinglePatternDataViewModel => Automation.DataPool[this.id] as Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.ISinglePatternDataViewModel;

        /// <summary>
        /// Runs the technic.
        /// </summary>
        /// <returns></returns>
        bool IPatternAutomation.RunTechnic()
        {
            if (Scripting.Automation.IsLog) Console.WriteLine("IPatternAutomation.RunTechnic()");
            // Returns false without starting anything when there is no view model.
            if (this.SinglePatternDataViewModel != null)
            {
                var appService = Phx.DependencyInjectionFactory.GetInstance<IApplicationService>();
                // This static flag is set and never reset here, so it stays on for every later
                // technic run in the process.
                Phx.Components.Technic.AutoTest.AutoTestConfiguration.IsAutoTest = true;
                return appService.TechnicService.StartTechnicProcess(this.SinglePatternDataViewModel);
            }
            return false;
        }

        /// <summary>
        /// Create the sintral
        /// </summary>
        /// <returns></returns>
        bool IPatternAutomation.CreateSintral()
        {
            if (Scripting.Automation.IsLog) Console.WriteLine("IPatternAutomation.CreateSintral()");
            if (this.SinglePatternDataViewModel != null)
            {
                // Sintral creation needs technic state that exists, is loaded as an object and
                // reports complete and valid; otherwise it prints a message and returns false
                // instead of throwing.
                if (!this.SinglePatternDataViewModel.HasTechnicState || this.SinglePatternDataViewModel.TechnicState == null || !this.SinglePatternDataViewModel.TechnicState.IsCompleteAndValid)
                {
                    Console.WriteLine("CreateSintral: No valid techic data");
                    return false;
                }
                var appService = Phx.DependencyInjectionFactory.GetInstance<IApplicationService>();
                var task = appService.TechnicService.BeginCreateSintral(this.SinglePatternDataViewModel, true);
                // Blocks the calling script until the asynchronous creation finishes; only the
                // Success result counts as true.
                task.Wait();
                return (task.Result == Phx.Components.UI.AsynchronousResult.Success);
            }
            return false;
        }

        /// <summary>
        /// Extracts the sintral.
        /// </summary>
        /// <param name="foldername">The foldername.</param>
        /// <returns></returns>
        /// <exception cref="System.InvalidProgramException">No valid technic data</exception>
        bool IPatternAutomation.ExtractSintral(string foldername)
        {
            if (Scripting.Automation.IsLog) Console.WriteLine($"IPatternAutomation.ExtractSintral( " + foldername + " )");
            if (this.SinglePatternDataViewModel != null)
            {
                var techicState = this.SinglePatternDataViewModel.TechnicState;
                // Unlike CreateSintral, missing or invalid technic state throws here instead of
                // returning false.
                if (techicState == null || !techicState.IsCompleteAndValid ) throw new InvalidProgramException("No valid technic data");
                var extract = Phx.DependencyInjectionFactory.GetInstance<ISintralExtract>();
                var typeNameSintral = techicState.SinglePattern.Order.PatternCollection.MachineData.Attrib.Sintral.TypeNameSintral;
                var orderName = Path.GetFileNameWithoutExtension(techicState.SinglePattern.Order.PatternCollection.MetaData.Name).MakeMachineCompatibleFilename();
                var singlePatternName = this.SinglePatternDataViewModel.Name!.MakeMachineCompatibleFilename();
                // Ensures the folder ends in a backslash so the file name can simply be appended,
                // for example "C:\out" becomes "C:\out\".
                if (!foldername.EndsWith(@"\")) foldername += @"\";
                // Setup2 machines get a single zip whose name joins the sintral type name, the
                // order name without its extension and the pattern name with dots. If those names
                // are already machine-compatible, type "T", order "Order1.ext" and pattern "P1"
                // give "C:\out\T.Order1.P1.zip". Other setups pass only the folder and leave the
                // naming to the extractor.
                if (techicState.SinglePattern.Order.PatternCollection.MachineData.Attrib.Setup.Type == SetupType.Setup2)
                {
                    var fileName = typeNameSintral + "." + orderName + "." + singlePatternName + ".zip";
                    extract.ExtractMcFile(this.SinglePatternDataViewModel.SinglePattern, foldername + fileName);
                }
                else
                {
                    extract.ExtractMcFile(this.SinglePatternDataViewModel.SinglePattern, foldername);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the technic and create sintral.
        /// </summary>
        /// <param name="foldername">The foldername.</param>
        /// <returns></returns>
        bool IPatternAutomation.RunTechnicAndSintral(string foldername)
        {
            if (Scripting.Automation.IsLog) Console.WriteLine($"IPatternAutomation.RunTechnicAndSintral( " + foldername + " )");
            // The && short-circuits, so CreateSintral runs only after RunTechnic succeeds. The
            // result of ExtractSintral is ignored, and any exception it throws propagates to the
            // script.
            if (((IPatternAutomation)this).RunTechnic() && ((IPatternAutomation)this).CreateSintral())
            {
                ((IPatternAutomation)this).ExtractSintral(foldername);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Assigns the color arrangements.
        /// </summary>
        /// <param name="folderName">Name of the folder.</param>
        /// <param name="deleteAssignments">if set to <c>true</c> [delete assignments].</param>
        /// <param name="assignOnlyCompleteCAs">if set to <c>true</c> [assign only complete cas].</param>
        /// <param name="outputFileName">Name of the output file.</param>
        /// <returns></returns>
        bool IPatternAutomation.AssignColorArrangements(string folderName, bool deleteAssignments, bool assignOnlyCompleteCAs, string outputFileName)
        {
            if (Scripting.Automation.IsLog) Console.WriteLine($"IPatternAutomation.AssignColorArrangements( {folderName}, {deleteAssignments}, {assignOnlyCompleteCAs}, {outputFileName} )");
            // Delegates with single-color-area assignment and sub-color matching both switched
            // off.
            return ((IPatternAutomation)this).AssignColorArrangements(folderName, deleteAssignments, assignOnlyCompleteCAs, false, false, outputFileName);
        }

        /// <summary>
        /// Assigns the color arrangements.
        /// </summary>
        /// <param name="folderName">Name of the folder.</param>
        /// <param name="deleteAssignments">if set to <c>true</c> [delete assignments].</param>
        /// <param name="assignOnlyCompleteCAs">if set to <c>true</c> [assign only complete cas].</param>
        /// <param name="assignSingleColorAreas">if set to <c>true</c> [assign single color areas].</param>
        /// <param name="matchSubColors">if set to <c>true</c> [match sub colors].</param>
        /// <param name="outputFileName">Name of the output file.</param>
        /// <returns></returns>
        bool IPatternAutomation.AssignColorArrangements(string folderName, bool deleteAssignments, bool assignOnlyCompleteCAs, bool assignSingleColorAreas, bool matchSubColors, string outputFileName)
        {
            if (Scripting.Automation.IsLog) Console.WriteLine($"IPatternAutomation.AssignColorArrangements( {folderName}, {deleteAssignments}, {assignOnlyCompleteCAs}, {assignSingleColorAreas}, {matchSubColors}, {outputFileName} )");
            System.Guid colorArrangementDirectoryGuid = System.Guid.Empty;
            // An empty folder name skips the search and passes Guid.Empty on to the assigner. A
            // non-empty name that cannot be found, or a depot with no root, returns false before
            // any assignment is made.
            if (!(string.Empty.Equals(folderName)))
            {
                var ca = Phx.DependencyInjectionFactory.GetInstance<IRepositoryProvider>().LocalDepotRoot;
                int counter = 0;
                if (ca != null) FindDirectory(ca, folderName, ref counter, ref colorArrangementDirectoryGuid);
                if (colorArrangementDirectoryGuid == Guid.Empty) return false;
            }
            // Dereferences the view model without a null check, so a missing pool entry throws
            // NullReferenceException here.
            return Phx.DependencyInjectionFactory.GetInstance<IAssignColorArrangements>().AssignCaAutomatically(colorArrangementDirectoryGuid, this.SinglePatternDataViewModel.SinglePattern, deleteAssignments, assignOnlyCompleteCAs, true, false, outputFileName, assignSingleColorAreas, matchSubColors);
        }

        /// <summary>
        /// Imports the and position image.
        /// </summary>
        /// <param name="imageFileName">Name of the image file.</param>
        /// <param name="targetNeedleNumber">The target needle number.</param>
        /// <param name="targetRowNumber">The target row number.</param>
        /// <param name="maxColors">The maximum colors.</param>
        /// <param name="adjustPatternSize">if set to <c>true</c> [adjust pattern size].</param>
        /// <returns></returns>
        /// <exception cref="System.NotSupportedException">Not allowed in UI mode</exception>
        bool IPatternAutomation.ImportAndPositionImage(string imageFileName, int targetNeedleNumber, int targetRowNumber, int maxColors, bool adjustPatternSize)
        {
            if (Scripting.Automation.IsLog) Console.WriteLine($"IPatternAutomation.ImportAndPositionImage( {imageFileName}, {targetNeedleNumber}, {targetRowNumber}, {maxColors}, {adjustPatternSize} )");
            // Only allowed in console mode; under a UI host the call throws before anything is
            // loaded.
            if (!ScriptingHostStub.IsConsoleMode)
                throw new NotSupportedException("Not allowed in UI mode");

            // Load image to pattern
            var templateDataContainer = Phx.DependencyInjectionFactory.GetInstance<ITemplateManager>();
            var imageToPatternElement = Phx.DependencyInjectionFactory.GetInstance<IImageToPatternElement>();
            var patternCollection = this.SinglePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.PatternCollection;
            imageToPatternElement.Init(patternCollection.PatternProject.TableColor);
            // The converter and the template manager are both prepared with the project's color
            // table, so the image is reduced to that table's colors.
            templateDataContainer.LoadSpezificTemplate(patternCollection.PatternProject.TableColor);
            // Zero or a negative value keeps the converter's own color limit.
            if (maxColors > 0)
                imageToPatternElement.MaxColor = maxColors;

            // The file name is wrapped in an absolute Uri, so a relative path throws. Any status
            // other than Ok skips the import and returns false.
            var status = imageToPatternElement.LoadImage(new Uri(imageFileName));
            if (status == Phx.Components.Business.ImageToPatternElementResult.Success)
            {
                // Convert it and maybe take over size
                var pattern = imageToPatternElement.ConvertImage() as IPatternElementData;
                if (pattern != null)
                {
                    var patternState = this.SinglePatternDataViewModel.DesignState;
                    // Size adjustment only shrinks the pattern: needles and rows beyond the
                    // image's extent are removed, and a larger image adds nothing. For example, a
                    // 200-needle pattern and a 150-needle image give indices 150 to 199, so 50
                    // columns are removed.
                    if (adjustPatternSize)
                    {
                        if (pattern.StateData.NrOfRows != patternState.NrOfRows || pattern.StateData.NrOfNeedles != patternState.NrOfNeedles)
                        {
                            // Columns are collected first and removed in a single call through the
                            // base state interface.
                            System.Collections.Generic.IList<IColumnData> removeColumns = new System.Collections.Generic.List<IColumnData>();
                            for (int i = pattern.StateData.NrOfNeedles; i < patternState.NrOfNeedles; i++)
                            {
                                var col = patternState.GetColumnByIndex(i);
                                removeColumns.Add(col);
                            }
                            if (removeColumns.Count > 0)
                                ((Phx.Components.Data.PatternData.State.IStateDataBase)patternState).RemoveNeedles(removeColumns, false);

                            // Rows are recorded by RowId and removed afterwards by id, so removing
                            // one row cannot shift the indices of the rows still to be found.
                            System.Collections.Generic.IList<uint> removeRows = new System.Collections.Generic.List<uint>();
                            for (int i = pattern.StateData.NrOfRows; i < patternState.NrOfRows; i++)
                            {
                                var row = patternState.GetRowByIndex(i);
                                removeRows.Add(row.RowId);
                            }

                            if (removeRows.Count > 0)
                            {
                                foreach (var rowId in removeRows)
                                {
                                    var rowData = patternState.GetRowByUid(rowId);
                                    patternState.RemoveRow(rowData);
                                }
                            }
                        }
                    }
                    // The converted image is written into the design state at the given needle and
                    // row, whether or not the size was adjusted.
                    Phx.DependencyInjectionFactory.GetInstance<IImageToPattern>().InsertColorToPosition(patternState, pattern, targetNeedleNumber, targetRowNumber);
                }
                else
                    return false;
            }
            else
                return false;
            return true;
        }

        /// <summary>
        /// Sets the position of color to outside shape.
        /// </summary>
        /// <param name="colorId">The color identifier.</param>
        /// <exception cref="System.NotSupportedException">Not allowed in UI mode</exception>
        void IPatternAutomation.SetPositionOfColorToOutsideShape(int colorId)
        {
            if (Scripting.Automation.IsLog) Console.WriteLine($"IPatternAutomation.SetPositionOfColorToOutsideShape( {colorId} )");
            if (!ScriptingHostStub.IsConsoleMode)
                throw new NotSupportedException("Not allowed in UI mode");

            // Every row is scanned: needles whose front color key equals colorId are marked as
            // outside the form.
            var state = this.SinglePatternDataViewModel.DesignState;
            for (int row = 0; row < state.NrOfRows; row++)
            {
                var rowData = state.GetRowByIndex(row);
                if (rowData != null)
                {
                    // The transparency data is taken as a writable copy, so changes take effect
                    // only when they are set back on the row.
                    var colVisibilityData = rowData.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                    var colData = rowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
                    bool needsChange = false;
                    for (int n = 0; n < state.NrOfNeedles; n++)
                    {
                        if (colData[n].Key == (ushort)colorId)
                        {
                            needsChange = true;
                            colVisibilityData[n] = Phx.Components.Data.PatternData.State.NeedleTransparency.OutsideForm;
                        }
                    }
                    // Rows without a matching needle are left untouched, so their transparency
                    // data is not rewritten.
                    if (needsChange)
                        rowData.Set(NeedleDataKind.Transparency, colVisibilityData);
                }
            }
        }

        /// <summary>
        /// Saves the view as3 d image.
        /// </summary>
        /// <param name="fileImage">The file image.</param>
        /// <param name="dpi">The dpi.</param>
        /// <param name="imgFormat">The img format.</param>
        /// <returns></returns>
        bool IPatternAutomation.SaveViewAs3DImage(string fileImage, int dpi, string imgFormat)
        {
            if (Scripting.Automation.IsLog) Console.WriteLine($"IPatternAutomation.SaveViewAs3DImage( {fileImage}, {dpi}, {imgFormat} )");

            var sfViewCpp = Phx.DependencyInjectionFactory.GetInstance<ISinglePatternFabricViewCpp>();
            if (sfViewCpp == null) return false;

            // The render needs either a design state or complete, valid technic state; with
            // neither present the method returns false without rendering.
            var hasDesignState = this.SinglePatternDataViewModel.DesignState != null;
            var hasTechnicState = this.SinglePatternDataViewModel.HasTechnicState && this.SinglePatternDataViewModel.TechnicState != null && this.SinglePatternDataViewModel.TechnicState.IsCompleteAndValid;
            if (!hasDesignState && !hasTechnicState)
                return false;

            var lowerFormat = imgFormat.ToLower();
            // The format is matched case-insensitively; "JPG" and "jpeg" both give JPEG, and any
            // unknown string also falls back to JPEG.
            var exportFileFormat = lowerFormat switch
            {
                "jpg" => ExportFileFormatCpp.Jpeg,
                "jpeg" => ExportFileFormatCpp.Jpeg,
                "png" => ExportFileFormatCpp.Png,
                _ => ExportFileFormatCpp.Jpeg // default
            };

            var interprocess = Phx.DependencyInjectionFactory.GetInstance<IInterProcessData>();
            var displayParameters = new DisplayParameterCpp
            {
                DisplayMode = Phx.Components.ViewModelFactory.Option.ViewOption.Fabric.StitchDisplayMode.Relaxed,
                ShowStitches = true,
                ShowYarnTexture = true,
                ShowYarnCarrierColors = false,
                ShowCrosses = false,
                PullDrawThread = false,
                ShowDroppedStitches = false,
                ShowForces = false,
                ShowForcesFloatLeft = false,
                ShowForcesFloatRight = false,
                ShowForcesLoopLower = false,
                ShowForcesLoopUpper = false,
                ShowForcesPoint = false,
                ShowForcesTorsion = false,
                ShowKnitIn = true,
                ShowKnitOut = true,
                ShowLines = false,
                ShowMultisampling = true,
                ShowNormals = false,
                ShowProtectionRows = true,
                ShowStitchDistortion = true,
                SwitchTessellationFactorAndDensity = interprocess.GetAvoidIntelGen12TessellationBug(),
            };

            // Valid technic state is preferred and loaded on demand if its content is not yet in
            // memory. Otherwise an expanded state is derived from the pattern, and a null result
            // returns false.
            ISinglePatternStateDataBase? state = this.SinglePatternDataViewModel.TechnicState;
            if ( !hasTechnicState ) 
            { 
                state = Phx.DependencyInjectionFactory.GetInstance<IApplicationService>().SinglePatternService.GetExpandedState(this.SinglePatternDataViewModel.SinglePattern);
            }
            else if ( !this.SinglePatternDataViewModel.TechnicState.IsContentLoaded ) 
            { 
                this.SinglePatternDataViewModel.TechnicState.LoadContent();
            }

            if (state == null) return false;

            sfViewCpp.Init(state, displayParameters);
            sfViewCpp.StartDisplay(5, 5);

            var exportSettings = sfViewCpp.GetExportSettings();

            // File names record which state was rendered and the actual format, so "C:\out\p" with
            // technic state and png gives "C:\out\p_front_technic.png" and
            // "C:\out\p_back_technic.png".
            var statePart = hasTechnicState ? "technic" : "expanded";
            var extentionPart = exportFileFormat == ExportFileFormatCpp.Jpeg ? "jpg" : "png";
            exportSettings.FrontsideImageFileName = $"{fileImage}_front_{statePart}.{extentionPart}";
            exportSettings.BacksideImageFileName = $"{fileImage}_back_{statePart}.{extentionPart}";
            exportSettings.Dpi = dpi;

            exportSettings.ExportFrontsideBaseMap = true;
            exportSettings.ExportFrontsideAlphaMap = false;
            exportSettings.ExportFrontsideNormalMap = false;
            exportSettings.ExportFrontsideDisplacementMap = false;

            exportSettings.ExportBacksideBaseMap = true;
            exportSettings.ExportBacksideAlphaMap = false;
            exportSettings.ExportBacksideNormalMap = false;
            exportSettings.ExportBacksideDisplacementMap = false;

            exportSettings.FileFormat = exportFileFormat;

            exportSettings.JpegOptionQuality = 75;
            exportSettings.PngOptionWithAlpha = false;

            exportSettings.Source = ExportSourceCpp.CompletePattern;

            // The export dimensions are recalculated from the dpi after the settings are filled
            // in, so this call must come after Dpi is set and before ExportImage.
            sfViewCpp.AdjustSizesAfterChange(exportSettings, SizeAdjustmentCpp.HeightAndWidthFromDpi);
            sfViewCpp.ExportImage(exportSettings);

            sfViewCpp.Dispose();

            return true;
        }
        
        /// <summary>
        /// Changes the length of the stitch.
        /// </summary>
        /// <param name="stichLengthName">Name of the stich length.</param>
        /// <param name="newNpValue">The new np value.</param>
        /// <returns></returns>
        bool IPatternAutomation.ChangeStitchLength(string stichLengthName, double newNpValue)
        {
            if (Scripting.Automation.IsLog) Console.WriteLine($"IPatternAutomation.ChangeStitchLength( {stichLengthName}, {newNpValue} )");
            var singlePattern = this.SinglePatternDataViewModel.SinglePattern;
            var patternCollection = this.SinglePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.PatternCollection;
            ITableRefStitchLength tableStitchLength = patternCollection.PatternProject.TableStitchLength;
            byte gaugeId = patternCollection.MachineData.Attrib.Gauges.GaugeId;
            bool hasChanges = false;
            // Entries are chosen by their translated description, compared exactly with the given
            // name, so several entries can be changed if they share that text.
            foreach (var item in tableStitchLength)
            {
                if (Phx.Translation.TranslationManager.GetTextByGID(item.GetDescription(this.SinglePatternDataViewModel.SinglePattern)) != stichLengthName) continue;

                // create node 
                var node = item.Nodes.FirstOrDefault(a => a.SinglePatternKey.Key == singlePattern.Key.Key);
                if (node == null) 
                    node = item.CreateNode(singlePattern);

                var gaugeValue = node.GaugeNpMmValues.FirstOrDefault(a => a.GaugeId == gaugeId);
                if (gaugeValue == null)
                {
                    gaugeValue = node.CreateGaugeNpMmValue(gaugeId);
                    node.AddGaugeNpMmValue(gaugeValue);
                }

                // value
                gaugeValue.NpValue = Convert.ToUInt16(newNpValue * 100);
                node.PowerTensionSettings = item.GetPowerTensionSettings(singlePattern);
                node.Description = item.GetDescription(singlePattern);

                // check if node change main node
                if (node.IsDifferentToMainNode(item.MainNode))
                {
                    hasChanges = true;
                    item.AddNode(node);
                }
            }
            return hasChanges;
        }

        /// <summary>
        /// Searches the directory tree for a folder with the given name.
        /// </summary>
        /// <param name="directory">The directory to search.</param>
        /// <param name="folderName">Name of the folder.</param>
        /// <param name="counter">The number of visited directories.</param>
        /// <param name="guid">The id of the found folder.</param>
        private void FindDirectory(IRepositoryDirectory directory, string folderName, ref int counter, ref Guid guid)
        {
            // Counts every call, the root included; the search goes depth-first, comparing each
            // subdirectory's name exactly and case-sensitively before descending into it.
            counter++;
            foreach (var subDirectory in directory.Directories)
            {
                if (subDirectory.Name == folderName)
                {
                    guid = subDirectory.ItemId;
                    return;
                }
                // Once a match has been found deeper in the tree, this stops the remaining sibling
                // loops as the recursion unwinds.
                if (!guid.Equals(Guid.Empty)) return;
                FindDirectory(subDirectory, folderName, ref counter, ref guid);
            }
        }
    }
}
