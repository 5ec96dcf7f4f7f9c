/*
 * Hosts the editable print page for outline layouts. It is a canvas on which fabric-piece shapes,
 * free texts, images, tables and arrows sit as controls, and each control is mirrored by an item
 * in the IPrintItems store. CreateLayout clears the canvas, builds one PrintableSingleShape per
 * fabric piece, recreates stored texts, images, tables and arrows through InitFromData, lays the
 * shapes out, and then applies or creates their stored items. Every edit follows one path: a
 * control event reads the matching item by Id, applies the change to its writable form, writes it
 * back with Set and records the before/after pair through AddUndoOperation. Undo and Redo walk an
 * undo list that other panels can share, acting only on entries tagged with this panel. The last
 * right-click point, kept in a static shared slot, decides where new elements appear.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PrintData;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.UserControls;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.Data.PatternData;
using Phx.Translation;
using Button = ActiproSoftware.Windows.Controls.Ribbon.Controls.Button;
using ContextMenu = ActiproSoftware.Windows.Controls.Ribbon.Controls.ContextMenu;
using ExecuteRoutedEventArgs = ActiproSoftware.Windows.Controls.Ribbon.Controls.ExecuteRoutedEventArgs;
using Menu = ActiproSoftware.Windows.Controls.Ribbon.Controls.Menu;
using PopupButton = ActiproSoftware.Windows.Controls.Ribbon.Controls.PopupButton;
using Separator = ActiproSoftware.Windows.Controls.Ribbon.Controls.Separator;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace Phx.Components.UI
{
	/// <summary>
	/// Interaction logic for OutlinesOrderingPanel.xaml
	/// </summary>
	[DebuggerDisplay("{Display}")]
	partial class OutlinesOrderingPanel
	{
		#region members
		/// <summary>
		/// Undo list handed in by the caller and possibly shared with other panels. Each entry
		/// carries the panel that made it, and CanUndo and the Ctrl+Y check compare that panel
		/// against this one.
		/// </summary>
		private readonly UndoList undoList = null;
		/// <summary>
		/// Item store that mirrors every element on the canvas. The handlers look items up in it by
		/// Id and write changes back with Set.
		/// </summary>
		private readonly IPrintItems printItemsData = null;
		/// <summary>
		/// Drawing surface taken from the XAML content in the constructor. Shapes, texts, images,
		/// tables and arrows are added as its direct children, and the lookups by Id scan its
		/// Children.
		/// </summary>
		private readonly Canvas canvasLayer = null;
		/// <summary>
		/// Shapes built by CreateLayout, one per fabric piece. CalculateDefaultLayout positions
		/// them, and the single-shape handlers find them by their control or the control's Id.
		/// </summary>
		private readonly List<PrintableSingleShape> printableSingleShapes = new List<PrintableSingleShape>();

		/// <summary>
		/// Bounding box in pixels into which GetBitmapImageFromBitmap shrinks larger bitmaps;
		/// bitmaps within it keep their size.
		/// </summary>
		private const int MAX_IMAGE_WIDTH = 300;
		private const int MAX_IMAGE_HEIGHT = 200;
		#endregion members

		#region constructor
		/// <summary>
		/// Fields are assigned before InitializeComponent. canvasLayer is assigned only after it,
		/// because Content holds the XAML-built Canvas only once the component is initialised; the
		/// cast throws if that content is not a Canvas.
		/// </summary>
		public OutlinesOrderingPanel(IPrintItems printItems, UndoList undoList, PrintMode mode)
		{
			this.printItemsData = printItems;
			this.undoList = undoList;
			this.PrintMode = mode;

			this.InitializeComponent();
			this.canvasLayer = (Canvas)Content;

			KeyboardTunnelHelper.Register(this);
		}
		#endregion constructor

		#region public methods

		/// <summary>
		/// Inserts a new arrow.
		/// </summary>
		public void InsertArrow()
		{
			// Items created in MeasurementKnitSpecifications mode are flagged scalable, and all
			// other modes create unscalable items; InsertText, InsertImage and InsertTable use the
			// same rule.
			bool isScalable = this.PrintMode == PrintMode.MeasurementKnitSpecifications;
			IPrintItemArrowRw arrowData = this.printItemsData.CreateArrow(isScalable);

			// create begin point at mouse position, end point along x-axis
			Point mousePosition = PrintViewModelViewBase.ActiveRightMousePosition;
			// The arrow starts at the last right-click point and runs 100 pixels to the right. A
			// click at (40, 60) gives an arrow from (40, 60) to (140, 60), and the same
			// coordinates are written to the data below.
			Arrow arrow = new Arrow(arrowData.Id)
			{
				X1 = mousePosition.X,
				Y1 = mousePosition.Y,
				X2 = mousePosition.X + 100,
				Y2 = mousePosition.Y,
				DataContext = this.DataContext
			};
			// Change and delete events from the arrow go to OnArrowChanged and
			// OnArrowDeleteRequest, which keep the stored item and the undo list in step with the
			// control.
			arrow.Changed += new EventHandler(this.OnArrowChanged);
			arrow.Delete += new EventHandler(this.OnArrowDeleteRequest);
			this.canvasLayer.Children.Add(arrow);
			// Z-index 99 keeps arrows above texts, images and tables, which all use 98.
			Panel.SetZIndex(arrow, 99);

			arrowData.Position = new Position<double>(mousePosition.X, mousePosition.Y);
			arrowData.ArrowEnds = PrintArrowEnds.End;
			arrowData.EndPosition = new Position<double>(mousePosition.X + 100, mousePosition.Y);
			// Recorded with a null original, so Undo treats it as an insertion and removes both
			// the item and the arrow.
			this.printItemsData.Set(arrowData);
			this.AddUndoOperation(null, arrowData);
		}

		/// <summary>
		/// Creates arrow from given definition.
		/// </summary>
		/// <param name="printItemArrow">The definition of arrow.</param>
		private void InsertArrow(IPrintItemArrow printItemArrow)
		{
			// Rebuilds an arrow control from a stored definition for InitFromData, Undo and Redo.
			// A hidden definition produces no control, and no undo entry is recorded here.
			if (!printItemArrow.IsHidden)
			{
				Arrow arrow = new Arrow(printItemArrow.Id)
				{
					X1 = printItemArrow.Position.X,
					Y1 = printItemArrow.Position.Y,
					X2 = printItemArrow.EndPosition.X,
					Y2 = printItemArrow.EndPosition.Y,
					ArrowEnds = printItemArrow.ArrowEnds,
					DataContext = this.DataContext
				};
				arrow.Changed += new EventHandler(this.OnArrowChanged);
				arrow.Delete += new EventHandler(this.OnArrowDeleteRequest);
				this.canvasLayer.Children.Add(arrow);
				Panel.SetZIndex(arrow, 99);
			}
		}

		/// <summary>
		/// Places the shapes. Without true scaling, it snaps nearby shapes into line, moves the
		/// group to the top-left border and enlarges it in 0.1 steps while it still fits. With true
		/// scaling, it packs the shapes unscaled into rows. availablePageWidth bounds the width,
		/// and the height always comes from PageSize.
		/// </summary>
		private void CalculateDefaultLayout(double availablePageWidth)
		{
			// check for overlapping
			if (!IsTrueScaling)
			{
				// Locations already settled; each later shape is compared against every one of
				// them.
				List<Point> processedLocations = new List<Point>();
				foreach (PrintableSingleShape s in this.printableSingleShapes)
				{
					foreach (Point p in processedLocations.ToArray())
					{
						// Snapping within 20 pixels: with an earlier shape at (100, 50), a shape
						// at (112, 300) moves to X 100, and one at (400, 62) moves to Y 50. Both
						// axes are checked against every earlier location, so a later match
						// overrides an earlier one.
						if (s.SingleShapeLocation.X >= p.X - 20 && s.SingleShapeLocation.X <= p.X + 20)
						{
							s.SingleShapeLocation = new Point(p.X, s.SingleShapeLocation.Y);
						}

						if (s.SingleShapeLocation.Y >= p.Y - 20 && s.SingleShapeLocation.Y <= p.Y + 20)
						{
							s.SingleShapeLocation = new Point(s.SingleShapeLocation.X, p.Y);
						}
					}

					// The snapped location is recorded, so shapes processed later can align to it.
					processedLocations.Add(s.SingleShapeLocation);
				}

				// move shapes to the top left border
				double borderXY = 0;
				// For MeasurementKnitSpecifications printing, the layout keeps a 50 pixel margin
				// at the top and left and gives up 100 pixels of width; otherwise shapes start at
				// 0.
				if (IsPrintMeasurementKnitSpecifications == true)
				{
					availablePageWidth -= 100;
					borderXY = 50;
				}

				// Shifts the group so its leftmost shape lands on the border. Example: minX 120
				// with border 50 moves a shape at X 300 to 230. Enumerable.Min throws on an empty
				// sequence, so at least one shape is required here.
				double minX = this.printableSingleShapes.Min(s => s.SingleShapeLocation.X);
				this.printableSingleShapes.ForEach(s => s.SingleShapeLocation = new Point(s.SingleShapeLocation.X - minX + borderXY, s.SingleShapeLocation.Y));

				// Same shift vertically, so the topmost shape lands on the border.
				double minY = this.printableSingleShapes.Min(s => s.SingleShapeLocation.Y);
				this.printableSingleShapes.ForEach(s => s.SingleShapeLocation = new Point(s.SingleShapeLocation.X, s.SingleShapeLocation.Y - minY + borderXY));

				// Enlarge the shapes step by step as long as they fit on the paper.
				double scaleFactor = 1.0;
				bool needsToBeScaled = true;
				// Each pass tries the next larger factor on every shape's scaled location and
				// size. The first factor that pushes any shape past the width or past the page
				// height minus both borders ends the loop, one step back. Example: one shape 400
				// wide at X 0 with 500 available fits at 1.1 (440) and 1.2 (480) but not 1.3
				// (520), so about 1.2 is kept. If 1.1 already fails, the factor returns to 1.0
				// whether or not 1.0 fits.
				do
				{
					scaleFactor += 0.1d; 
					List<Rect> innerRect = new List<Rect>();
					foreach (PrintableSingleShape s in this.printableSingleShapes)
					{
						innerRect.Add(new Rect(s.SingleShapeLocation.X * scaleFactor, s.SingleShapeLocation.Y * scaleFactor, s.GeometrySize.Width * scaleFactor, s.GeometrySize.Height * scaleFactor));
					}

					if (innerRect.Any(r => r.Right > availablePageWidth || r.Bottom > this.PageSize.Height - (2 * borderXY)))
					{
						// Step back to the last scale that fits on the paper.
						needsToBeScaled = false;
						scaleFactor -= 0.1d; 
					}

				} while (needsToBeScaled);

				// reset positions
				foreach (PrintableSingleShape s in this.printableSingleShapes)
				{
					// cannot set (LeftProperty, 0) or (TopProperty, 0) because this is default value of property, so nothing happens!
					if (!s.SingleShapeLocation.X.Equals(borderXY))
					{
						// Shapes away from the border get scaled coordinates. A shape exactly on
						// the border keeps its unscaled coordinate, so the margin stays fixed
						// while everything else spreads out by the factor.
						Canvas.SetLeft(s.Control, s.SingleShapeLocation.X * scaleFactor);
					}
					else
					{
						Canvas.SetLeft(s.Control, s.SingleShapeLocation.X);
					}

					if (!s.SingleShapeLocation.Y.Equals(borderXY))
					{
						Canvas.SetTop(s.Control, s.SingleShapeLocation.Y * scaleFactor);
					}
					else
					{
						Canvas.SetTop(s.Control, s.SingleShapeLocation.Y);
					}

					// The path is resized to the scaled geometry size so it matches the scaled
					// positions set above.
					s.ScalePath(new Size(s.GeometrySize.Width * scaleFactor, s.GeometrySize.Height * scaleFactor));
				}

			}
			else
			{
				// True scaling: shapes keep their real size and are packed in rows. A landscape
				// page starts from three per row and a portrait page from two, and the shapes are
				// then spread evenly over the resulting rows.
				int numberOfItems = printableSingleShapes.Count;
				int numberOfItemsInRow;
				if (this.PageSize.Width > this.PageSize.Height)
				{
					numberOfItemsInRow = 3;
				}
				else
				{
					numberOfItemsInRow = 2;
				}

				// Example: 5 shapes on a landscape page give 5/3+1 = 2 rows and 5/2+1 = 3 per row,
				// so the rows hold indexes 0–2 and 3–4. Four shapes on a portrait page give 3 rows
				// of 2, and the last row stays empty. A single shape uses one slot per row, and
				// zero shapes place nothing.
				int numberOfRows = (numberOfItems / numberOfItemsInRow) + 1;
				int maxItemPerRow = (numberOfItems > 1) ? (numberOfItems / numberOfRows) + 1 : 1;
				double posX = 0;
				double posY = 0;
				for (int y = 0; y < numberOfRows; y++)
				{
					double maxHeight = 0;
					for (int x = 0; x < maxItemPerRow; x++)
					{
						int index = (y * maxItemPerRow) + x;
						if (index < printableSingleShapes.Count)
						{
							PrintableSingleShape newShape = printableSingleShapes[index];
							// Each shape is sized from its real path size under true scaling and
							// placed at the running cursor, followed by a 5 pixel gap.
							Size size = newShape.RealPathSizeTrueScaling;
							newShape.SetInitialSize(size);
							Canvas.SetLeft(newShape.Control, posX);
							Canvas.SetTop(newShape.Control, posY);
							posX = posX + size.Width;
							posX = posX + 5;
							maxHeight = Math.Max(maxHeight, size.Height);
						}
					}
					// The next row starts below this row's tallest shape plus 5 pixels, and every
					// row after the first starts at X 5 rather than 0. An empty row still advances
					// by 5.
					posY = posY + maxHeight;
					posY = posY + 5;
					posX = 5;
				}
			}
		}

		/// <summary>
		/// Shape size whose single shapes CreateLayout looks up per fabric piece and whose name
		/// fills the ShapeSize placeholder; CreateLayout needs it whenever FabricPieces is set.
		/// </summary>
		public IShapeSizeDataViewModel ShapeSizeDataViewModel { get; set; }

		/// <summary>
		/// Backing field that CreateLayout fills from the first matched single shape while it is
		/// still null; image loading and placeholder values read grading data through it.
		/// </summary>
		private IShapeCollectionViewModel shapeCollectionViewModel = null;

		public IShapeCollectionViewModel ShapeCollectionViewModel
		{
			get { return this.shapeCollectionViewModel; }
			set { this.shapeCollectionViewModel = value; }
		}

		/// <summary>
		/// Fabric pieces to print. When it is null, CreateLayout skips shape creation and layout
		/// and only rebuilds the free items.
		/// </summary>
		public IEnumerable<ITableItemFabricPieceViewModel> FabricPieces { get; set; }

		/// <summary>
		/// Deletes an item.
		/// </summary>
		/// <param name="interaction">The associated transformation interaction.</param>
		public void DeleteItem(TransformInteraction interaction)
		{
			// Deleting never drops stored data; the item is marked hidden instead. Texts, images
			// and tables also leave the canvas and are recorded with a null changed item, so Undo
			// reinserts them. Single shapes can be deleted only in MeasurementKnitSpecifications
			// mode; they stay on the canvas hidden and are recorded as a change, so Undo re-reads
			// them through InitFromData.
			TransformKind transformInteractionKind = interaction.Kind;
			switch (transformInteractionKind)
			{
				case TransformKind.Text:
					{
						// First throws when no stored text has this Id, so every text control
						// needs a matching item.
						var itemOriginal = this.printItemsData.TextItems.First(i => i.Id == interaction.Id);
						IPrintItemTextRw itemChanged = itemOriginal.GetWritable();
						itemChanged.IsHidden = true;
						this.printItemsData.Set(itemChanged);
						this.canvasLayer.Children.Remove(interaction);
						this.AddUndoOperation(itemOriginal, null);
						break;
					}

				case TransformKind.Image:
					{
						var itemOriginal = this.printItemsData.ImageItems.First(i => i.Id == interaction.Id);
						IPrintItemImageRw itemChanged = itemOriginal.GetWritable();
						itemChanged.IsHidden = true;
						this.printItemsData.Set(itemChanged);
						this.canvasLayer.Children.Remove(interaction);
						this.AddUndoOperation(itemOriginal, null);
						break;
					}

				case TransformKind.DataGrid:
					{
						var itemOriginal = this.printItemsData.TableItems.First(i => i.Id == interaction.Id);
						IPrintItemTableRw itemChanged = itemOriginal.GetWritable();
						itemChanged.IsHidden = true;
						this.printItemsData.Set(itemChanged);
						this.canvasLayer.Children.Remove(interaction);
						this.AddUndoOperation(itemOriginal, null);
						break;
					}

				case TransformKind.SingleShape:
					if (this.PrintMode == PrintMode.MeasurementKnitSpecifications)
					{
						var itemOriginal = this.printItemsData.SingleShapeItems.First(i => i.Id == interaction.Id);
						IPrintItemSingleShapeRw itemChanged = itemOriginal.GetWritable();
						itemChanged.IsHidden = true;
						this.printItemsData.Set(itemChanged);
						// The control is only hidden, so the right-click menu can offer it for
						// restore and OnRestoreMenuItemClick can show it again.
						interaction.Visibility = Visibility.Hidden;
						this.AddUndoOperation(itemOriginal, itemChanged);
					}

					break;

				case TransformKind.SingleShapeInternal:
					// An internal part of a shape carries its parent's Id. The parent item is
					// therefore hidden, and every interaction on the canvas with that Id is hidden
					// along with it.
					if (this.PrintMode == PrintMode.MeasurementKnitSpecifications)
					{
						// delete parent single shape
						IPrintItemSingleShape itemOriginal = this.printItemsData.SingleShapeItems.First(i => i.Id == interaction.Id);
						IPrintItemSingleShapeRw itemChanged = itemOriginal.GetWritable();
						itemChanged.IsHidden = true;
						this.printItemsData.Set(itemChanged);
						foreach (var children in canvasLayer.Children.OfType<TransformInteraction>().ToArray())
						{
							if (children.Id == itemOriginal.Id)
							{
								children.Visibility = Visibility.Hidden;
							}
						}

						this.AddUndoOperation(itemOriginal, itemChanged);
					}

					break;
			}
		}

		/// <summary>
		/// Deletes an arrow.
		/// </summary>
		/// <param name="arrow">The associated arrow.</param>
		public void DeleteItem(Arrow arrow)
		{
			// Arrows follow the text pattern: the item is hidden, the control is removed, and the
			// deletion is recorded with a null changed item.
			var itemOriginal = this.printItemsData.ArrowItems.First(i => i.Id == arrow.Id);
			IPrintItemArrowRw itemChanged = itemOriginal.GetWritable();
			itemChanged.IsHidden = true;
			this.printItemsData.Set(itemChanged);
			this.canvasLayer.Children.Remove(arrow);
			this.AddUndoOperation(itemOriginal, null);
		}

		/// <summary>
		/// Inserts a new text.
		/// </summary>
		/// <param name="text">The text to insert, null for empty one.</param>
		public void InsertText(string text)
		{
			// added new entity to data structure
			bool isScalable = this.PrintMode == PrintMode.MeasurementKnitSpecifications;
			IPrintItemTextRw printItemText = this.printItemsData.CreateNewText(isScalable);

			// create and add dynamically created ui element and wrap it in transformation visualization
			RichTextBoxExtended richTextBox = FreeTextHelper.CreateRichTextBox(text);
			// TextChanged stores every edit. Loaded focuses the new box and selects its text for
			// immediate typing. Unloaded detaches all three handlers again.
			richTextBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.OnRichTextBoxTextChanged);
			richTextBox.Loaded += new RoutedEventHandler(this.OnRichTextBoxLoaded);
			richTextBox.Unloaded += new RoutedEventHandler(this.OnRichTextBoxUnloaded);
			TransformInteraction transformInteraction = new TransformInteraction(TransformKind.Text, printItemText.Id, this.PrintMode)
			{
				Content = richTextBox
			};
			transformInteraction.Changed += new EventHandler<EventArgs<TransformMode, double, double>>(this.OnTransformInteractionChanged);
			this.canvasLayer.Children.Add(transformInteraction);
			// Z-index 98 keeps free items below arrows, which use 99.
			Panel.SetZIndex(transformInteraction, 98);

			// set initial position at mouse position
			Point mousePosition = PrintViewModelViewBase.ActiveRightMousePosition;
			Canvas.SetLeft(transformInteraction, mousePosition.X);
			Canvas.SetTop(transformInteraction, mousePosition.Y);

			// update data structure
			printItemText.Position = new Position<double>(mousePosition.X, mousePosition.Y);
			// Scale and rotation start from whatever the new interaction reports, so the stored
			// item matches the control from the start.
			printItemText.Scaling = transformInteraction.Scale;
			printItemText.Rotation = transformInteraction.Rotation;
			// WidthCorrection stores the box width, 100 from CreateRichTextBox. On reload it is
			// restored before the content.
			printItemText.WidthCorrection = richTextBox.Width;
			// The whole document is serialised in XamlPackage format, the format the private
			// InsertText loads back through TextRange.Load.
			var textRange = new System.Windows.Documents.TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
			using (var stream = new System.IO.MemoryStream())
			{
				textRange.Save(stream, DataFormats.XamlPackage);
				// GetBuffer returns the stream's whole internal buffer, which can be longer than
				// the written data, so only Length bytes are copied into the stored array.
				byte[] contentData = new byte[stream.Length];
				Array.Copy(stream.GetBuffer(), contentData, contentData.Length);
				printItemText.Content = contentData;
			}

			this.printItemsData.Set(printItemText);
			// A null original marks an insertion for Undo and Redo.
			this.AddUndoOperation(null, printItemText);
		}

		/// <summary>
		/// Creates new text element from given definition.
		/// </summary>
		/// <param name="printItemText">The definition of text element.</param>
		private void InsertText(IPrintItemText printItemText)
		{
			// Rebuilds a text control from stored data for InitFromData, Undo and Redo; a hidden
			// definition creates nothing.
			if (!printItemText.IsHidden)
			{
				// create and add dynamically created ui element and wrap it in transformation visualization
				RichTextBoxExtended richTextBox = FreeTextHelper.CreateRichTextBox(string.Empty);
				TransformInteraction transformInteraction = new TransformInteraction(TransformKind.Text, printItemText.Id, this.PrintMode)
				{
					Content = richTextBox
				};

				this.canvasLayer.Children.Add(transformInteraction);
				Panel.SetZIndex(transformInteraction, 98);

				// set initial position
				Canvas.SetLeft(transformInteraction, printItemText.Position.X);
				Canvas.SetTop(transformInteraction, printItemText.Position.Y);

				// update data structure
				transformInteraction.Scale = printItemText.Scaling;
				transformInteraction.Rotation = printItemText.Rotation;

				// must be set before content because of RTB Loaded event, where width is used for sizing placeholder items in text collection
				richTextBox.Width = printItemText.WidthCorrection;
				if (printItemText.Content != null)
				{
					var textRange = new System.Windows.Documents.TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
					using (System.IO.MemoryStream stream = new System.IO.MemoryStream(printItemText.Content))
					{
						textRange.Load(stream, DataFormats.XamlPackage);
						// Placeholders are filled only for MeasurementKnitSpecifications
						// print-outs outside edit mode, so edit mode shows the raw placeholder
						// names.
						if (this.PrintMode == PrintMode.MeasurementKnitSpecifications && !IsEditMode)
						{
							// The replacement happens before TextChanged is hooked, so the
							// filled-in values never reach the stored content.
							if (this.ReplacePlaceHolders(richTextBox))
							{
								// placeholder replacements are volatile data, they must not go to file
								richTextBox.IsReadOnly = true;
							}
						}
					}
				}

				// Outside edit mode every restored text is read-only, whether or not any
				// placeholders were found.
				if (IsEditMode == false)
				{
					richTextBox.IsReadOnly = true;
				}

				// Handlers are attached only at the end, so nothing done while restoring reaches
				// OnRichTextBoxTextChanged or OnTransformInteractionChanged, and no undo entry is
				// created.
				richTextBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.OnRichTextBoxTextChanged);
				transformInteraction.Changed += new EventHandler<EventArgs<TransformMode, double, double>>(this.OnTransformInteractionChanged);
			}
		}

		private void OnRichTextBoxLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			// give focus to all rich text box elements
			RichTextBoxExtended richTextBox = sender as RichTextBoxExtended;
			// Only boxes created by the public InsertText subscribe here, so only a freshly
			// inserted text gets focus with its content selected.
			if (richTextBox != null)
			{
				richTextBox.Focus();
				richTextBox.SelectAll();
			}
		}

		/// <summary>
		/// Clean up event handler here, because calling AddRemoveHandler in XAML could result in handling the same event twice.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="routedEventArgs"></param>
		private void OnRichTextBoxUnloaded(object sender, RoutedEventArgs routedEventArgs)
		{
			RichTextBoxExtended richTextBox = sender as RichTextBoxExtended;
			if (richTextBox != null)
			{
				// Once all three handlers are detached, a box that has left the tree no longer
				// writes its text into the store.
				richTextBox.TextChanged -= new System.Windows.Controls.TextChangedEventHandler(this.OnRichTextBoxTextChanged);
				richTextBox.Loaded -= new RoutedEventHandler(this.OnRichTextBoxLoaded);
				richTextBox.Unloaded -= new RoutedEventHandler(this.OnRichTextBoxUnloaded);
			}
		}

		/// <summary>
		/// Handles keyboard event.
		/// </summary>
		/// <param name="e">The instance containing the e data.</param>
		/// <returns>True if event was handled.</returns>
		public bool HandleKeyboardEvent(KeyEventArgs e)
		{
			// Shortcuts work only in edit mode; outside it the method always returns false.
			// Delete, the arrow keys and Tab return true when they acted, while Ctrl+Z and Ctrl+Y
			// never report the key as handled.
			if (IsEditMode == true)
			{
				// delete active arrow
				if (e.Key == Key.Delete)
				{
					// Delete removes the active arrow first, but only when this canvas holds it,
					// because the active arrow lives in a static slot shared by every panel.
					if (PrintViewModelViewBase.ActiveArrow != null && this.canvasLayer.Children.Contains(PrintViewModelViewBase.ActiveArrow))
					{
						this.DeleteItem(PrintViewModelViewBase.ActiveArrow);
						return true;
					}
				}

				// delete active transformation interaction
				if (e.Key == Key.Delete)
				{
					// Otherwise the active interaction is deleted. It must report
					// IsContainerVisible and be a direct child of this canvas, so nested or hidden
					// interactions are left alone.
					if (PrintViewModelViewBase.ActiveTransformInteraction != null && PrintViewModelViewBase.ActiveTransformInteraction.IsContainerVisible && this.canvasLayer.Children.Contains(PrintViewModelViewBase.ActiveTransformInteraction))
					{
						// if text box content exists, do not delete
						if (!(Keyboard.FocusedElement is RichTextBoxExtended))
						{
							this.DeleteItem(PrintViewModelViewBase.ActiveTransformInteraction);
							return true;
						}
					}
				}

				// move active transformation interaction left
				if (e.Key == Key.Left && this.MoveActiveTransformationInteraction(MoveDirection.Left))
				{
					return true;
				}

				// move active transformation interaction right
				if (e.Key == Key.Right && this.MoveActiveTransformationInteraction(MoveDirection.Right))
				{
					return true;
				}

				// move active transformation interaction up
				if (e.Key == Key.Up && this.MoveActiveTransformationInteraction(MoveDirection.Up))
				{
					return true;
				}

				// move active transformation interaction down
				if (e.Key == Key.Down && this.MoveActiveTransformationInteraction(MoveDirection.Down))
				{
					return true;
				}

				// jumping through data grid
				if (e.Key == Key.Tab)
				{
					// Tab moves focus between the cells of the table holding the focused cell. It
					// goes forward in row order and wraps to the first cell; Shift alone goes
					// backward, and any other modifier combination goes forward.
					IInputElement focusedElement = Keyboard.FocusedElement;
					RichTextBoxExtended rtbFocused = focusedElement as RichTextBoxExtended;
					if (rtbFocused != null)
					{
						// Finds the table interaction whose grid contains the focused cell. The
						// casts assume every DataGrid interaction wraps a Border around a
						// TableGrid, as both InsertTable overloads build it.
						var transformInteraction =
							(from ti in this.canvasLayer.Children.OfType<TransformInteraction>()
							 where ti.Kind == TransformKind.DataGrid
							 where ((TableGrid)((Border)ti.Content).Child).Children.Contains(rtbFocused)
							 select ti).FirstOrDefault();

						if (transformInteraction != null)
						{
							Border border = transformInteraction.Content as Border;
							if (border != null)
							{
								TableGrid grid = border.Child as TableGrid;
								if (grid != null)
								{
									if (grid.Children.Contains(rtbFocused))
									{
										if (Keyboard.Modifiers == ModifierKeys.Shift)
										{
											RichTextBoxExtended previousRtb = TableGridHelper.GetPreviousTextBoxExtended(grid, rtbFocused);
											// The helpers return null when no cell sits at the
											// computed position, so a cell must exist there or
											// Focus throws.
											previousRtb.Focus();
											previousRtb.SelectAll();
										}
										else
										{
											RichTextBoxExtended nextRtb = TableGridHelper.GetNextTextBoxExtended(grid, rtbFocused);
											nextRtb.Focus();
											nextRtb.SelectAll();
										}

										return true;
									}
								}
							}
						}
					}
				}

				// Ctrl+Z undoes only when the current undo entry belongs to this panel.
				if (e.Key == Key.Z)
				{
					if (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl))
					{
						if (CanUndo())
						{
							this.Undo();
						}
					}
				}

				if (e.Key == Key.Y)
				{
					if (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl))
					{
						// Redo is allowed when the next entry belongs to this panel, or when
						// nothing is applied yet (position -1) and the first entry belongs to it.
						// Example: with three entries at position 0, entry 1 is checked; at
						// position 2 nothing is left to redo. The && order keeps the index in
						// range.
						bool hasUndoOperations = undoList.CurrentPosition == -1 && undoList.Count > 0 && undoList[0].Panel == this;
						bool hasRedoOperations = undoList.CurrentPosition < (undoList.Count - 1) && undoList[undoList.CurrentPosition + 1] != null && undoList[undoList.CurrentPosition + 1].Panel == this;
						if (hasUndoOperations || hasRedoOperations)
						{
							this.Redo();
						}
					}
				}
			}

			return false;
		}

		private bool CanUndo()
		{
			// Position -1 means every entry is undone. Otherwise the entry at the position is the
			// last one applied, and it must belong to this panel.
			return undoList.CurrentPosition > -1 && undoList.Current != null && undoList.Current.Panel == this;
		}

		/// <summary>
		/// Moves active transformation interaction.
		/// </summary>
		/// <param name="direction">The direction to move at.</param>
		/// <returns>True if the interaction was moved.</returns>
		private bool MoveActiveTransformationInteraction(MoveDirection direction)
		{
			// Nudges the active interaction by 2 pixels. It never acts while a rich text box has
			// focus, so the arrow keys keep moving the caret there.
			if (PrintViewModelViewBase.ActiveTransformInteraction == null)
			{
				return false;
			}

			TransformInteraction t = PrintViewModelViewBase.ActiveTransformInteraction;

			// find real transformation interaction in hierarchy, because this works without visualisation wrapper too, but then this step is skipped
			if (this.IsPrintMeasurementKnitSpecifications == false)
			{
				// Outside MeasurementKnitSpecifications layouts, the active interaction may sit as
				// the first child of another interaction's Canvas content, and that outer
				// interaction is moved instead. Such content must have a TransformInteraction as
				// its first child, or the index or the cast throws. If no wrapper matches, the
				// active interaction itself moves.
				foreach (TransformInteraction child in this.canvasLayer.Children.OfType<TransformInteraction>())
				{
					Canvas content = child.Content as Canvas;
					if (content != null && (TransformInteraction)content.Children[0] == PrintViewModelViewBase.ActiveTransformInteraction)
					{
						t = child;
						break;
					}
				}
			}
			else
			{
				// In MeasurementKnitSpecifications layouts, only a visible direct child of this
				// canvas is moved.
				if (!(this.canvasLayer.Children.Contains(t)))
				{
					return false;
				}

				if (!t.IsContainerVisible)
				{
					return false;
				}
			}

			// move
			if (t != null && !(Keyboard.FocusedElement is RichTextBoxExtended))
			{
				if (direction == MoveDirection.Left)
				{
					// Left and up stop short of the edge: x 3 moves to 1, but x 1.5 stays and the
					// method returns false. Canvas.GetLeft and GetTop return NaN for an unset
					// coordinate, and every comparison with NaN is false, so such an element never
					// moves.
					double x = Canvas.GetLeft(t);
					if (x >= 2)
					{
						t.MoveHorizontal(x - 2);
						return true;
					}
				}
				else if (direction == MoveDirection.Right)
				{
					double x = Canvas.GetLeft(t);
					// Right and down move while the element's left or top is still below the
					// canvas size minus its own size, so the last step can overshoot by up to 2.
					// Example: canvas 500, element 100, x 399 moves to 401.
					if (x < this.canvasLayer.ActualWidth - t.ActualWidth)
					{
						t.MoveHorizontal(x + 2);
						return true;
					}
				}
				else if (direction == MoveDirection.Up)
				{
					double y = Canvas.GetTop(t);
					if (y >= 2)
					{
						t.MoveVertical(y - 2);
						return true;
					}
				}
				else if (direction == MoveDirection.Down)
				{
					double y = Canvas.GetTop(t);
					if (y < this.canvasLayer.ActualHeight - t.ActualHeight)
					{
						t.MoveVertical(y + 2);
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Called when transformation interaction changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The event arguments.</param>
		private void OnTransformInteractionChanged(object sender, EventArgs<TransformMode, double, double> e)
		{
			// FirstArgument is the transform mode. SecondArgument carries the new value or X, and
			// ThirdArgument carries Y for moves. Every event is written back and recorded as an
			// undo entry, even for a mode the item kind does not handle; only texts handle sizing.
			TransformInteraction interaction = (TransformInteraction)sender;
			TransformKind transformInteractionKind = interaction.Kind;
			switch (transformInteractionKind)
			{
				case TransformKind.Text:
					{
						var itemOriginal = this.printItemsData.TextItems.First(i => i.Id == interaction.Id);
						IPrintItemTextRw itemChanged = itemOriginal.GetWritable();
						switch (e.FirstArgument)
						{
							case TransformMode.Scaling:
								{
									itemChanged.Scaling = e.SecondArgument;
									break;
								}

							case TransformMode.Rotating:
								{
									itemChanged.Rotation = e.SecondArgument;
									break;
								}

							case TransformMode.Moving:
								{
									itemChanged.Position = new Position<double>(e.SecondArgument, e.ThirdArgument);
									break;
								}

							case TransformMode.Sizing:
								{
									itemChanged.WidthCorrection = e.SecondArgument;
									break;
								}

							case TransformMode.SizingLeft:
								{
									itemChanged.WidthCorrection = e.SecondArgument;
									// Sizing from the left edge changes both the width and X,
									// while Y stays as stored.
									itemChanged.Position = new Position<double>(e.ThirdArgument, itemChanged.Position.Y);
									break;
								}
						}

						this.printItemsData.Set(itemChanged);
						this.AddUndoOperation(itemOriginal, itemChanged);
						break;
					}

				case TransformKind.Image:
					{
						var itemOriginal = this.printItemsData.ImageItems.First(i => i.Id == interaction.Id);
						IPrintItemImageRw itemChanged = itemOriginal.GetWritable();
						switch (e.FirstArgument)
						{
							case TransformMode.Scaling:
								{
									itemChanged.Scaling = e.SecondArgument;
									break;
								}

							case TransformMode.Rotating:
								{
									itemChanged.Rotation = e.SecondArgument;
									break;
								}

							case TransformMode.Moving:
								{
									itemChanged.Position = new Position<double>(e.SecondArgument, e.ThirdArgument);
									break;
								}
						}

						this.printItemsData.Set(itemChanged);
						this.AddUndoOperation(itemOriginal, itemChanged);
						break;
					}

				case TransformKind.DataGrid:
					{
						var itemOriginal = this.printItemsData.TableItems.First(i => i.Id == interaction.Id);
						IPrintItemTableRw itemChanged = itemOriginal.GetWritable();
						switch (e.FirstArgument)
						{
							case TransformMode.Scaling:
								{
									itemChanged.Scaling = e.SecondArgument;
									break;
								}

							case TransformMode.Rotating:
								{
									itemChanged.Rotation = e.SecondArgument;
									break;
								}

							case TransformMode.Moving:
								{
									itemChanged.Position = new Position<double>(e.SecondArgument, e.ThirdArgument);
									break;
								}
						}

						this.printItemsData.Set(itemChanged);
						this.AddUndoOperation(itemOriginal, itemChanged);
						break;
					}

				case TransformKind.SingleShape:
					{
						var itemOriginal = this.printItemsData.SingleShapeItems.First(i => i.Id == interaction.Id);
						IPrintItemSingleShapeRw itemChanged = itemOriginal.GetWritable();
						switch (e.FirstArgument)
						{
							case TransformMode.Scaling:
								{
									itemChanged.Scaling = e.SecondArgument;
									// A shape's new scale is also passed through UpdateScale to
									// the PrintableSingleShape that owns this control.
									this.printableSingleShapes.First(s => s.Control.Id == interaction.Id).UpdateScale(e.SecondArgument);
									break;
								}

							case TransformMode.Rotating:
								{
									itemChanged.Rotation = e.SecondArgument;
									break;
								}

							case TransformMode.Moving:
								{
									itemChanged.Position = new Position<double>(e.SecondArgument, e.ThirdArgument);
									break;
								}
						}

						this.printItemsData.Set(itemChanged);
						this.AddUndoOperation(itemOriginal, itemChanged);
						break;
					}
			}
		}

		/// <summary>
		/// Transform internal interaction changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The event arguments.</param>
		private void OnTransformInternalInteractionChanged(object sender, EventArgs<PrintableSingleShape.InternalItemKind, TransformMode, double, double> e)
		{
			// Raised by a PrintableSingleShape for one of its inner labels or its vector. The
			// change is stored inside the parent shape's item, and FirstArgument picks which inner
			// part; any kind not listed falls to SummaryText.
			PrintableSingleShape printableSingleShape = (PrintableSingleShape)sender;
			TransformInteraction interaction = printableSingleShape.Control;

			// only single shape items are supported
			if (interaction.Kind == TransformKind.SingleShape)
			{
				var itemOriginal = this.printItemsData.SingleShapeItems.First(i => i.Id == interaction.Id);
				IPrintItemSingleShapeRw itemChanged = itemOriginal.GetWritable();

				IPrintItemBaseRw internalItemToChange;
				switch (e.FirstArgument)
				{
					case PrintableSingleShape.InternalItemKind.BaseContour:
						{
							internalItemToChange = itemChanged.BaseContourText;
							break;
						}

					case PrintableSingleShape.InternalItemKind.Start:
						{
							internalItemToChange = itemChanged.StartText;
							break;
						}

					case PrintableSingleShape.InternalItemKind.Vector:
						{
							internalItemToChange = itemChanged.Vector;
							break;
						}

					case PrintableSingleShape.InternalItemKind.Marks:
						{
							internalItemToChange = itemChanged.MarksText;
							break;
						}

					case PrintableSingleShape.InternalItemKind.KnittingRanges:
						{
							internalItemToChange = itemChanged.KnittingRangesText;
							break;
						}

					default:
						{
							internalItemToChange = itemChanged.SummaryText;
							break;
						}
				}

				// SecondArgument is the mode, ThirdArgument the value or X, and FourthArgument the
				// Y of a move. Other modes still write and record the item unchanged.
				switch (e.SecondArgument)
				{
					case TransformMode.Scaling:
						{
							internalItemToChange.Scaling = e.ThirdArgument;
							break;
						}

					case TransformMode.Rotating:
						{
							internalItemToChange.Rotation = e.ThirdArgument;
							break;
						}

					case TransformMode.Moving:
						{
							internalItemToChange.Position = new Position<double>(e.ThirdArgument, e.FourthArgument);
							break;
						}
				}

				this.printItemsData.Set(itemChanged);
				this.AddUndoOperation(itemOriginal, itemChanged);
			}
		}

		/// <summary>
		/// Called when text rich text box text changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="textChangedEventArgs">The text changed arguments.</param>
		private void OnRichTextBoxTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs textChangedEventArgs)
		{
			// Finds the text interaction wrapping the sender and stores its whole document again.
			// Every TextChanged event, and so every keystroke, adds one undo entry.
			foreach (TransformInteraction element in this.canvasLayer.Children.OfType<TransformInteraction>())
			{
				if (element.Kind == TransformKind.Text && element.Content == sender)
				{
					var itemOriginal = this.printItemsData.TextItems.First(i => i.Id == element.Id);
					IPrintItemTextRw itemChanged = itemOriginal.GetWritable();
					RichTextBoxExtended richTextBox = (RichTextBoxExtended)element.Content;
					var textRange = new System.Windows.Documents.TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
					using (var stream = new System.IO.MemoryStream())
					{
						textRange.Save(stream, DataFormats.XamlPackage);
						byte[] contentData = new byte[stream.Length];
						Array.Copy(stream.GetBuffer(), contentData, contentData.Length);
						itemChanged.Content = contentData;
					}

					this.printItemsData.Set(itemChanged);
					this.AddUndoOperation(itemOriginal, itemChanged);
				}
			}
		}

		/// <summary>
		/// Called when grid RTB text changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="textChangedEventArgs">The text changed arguments.</param>
		private void OnGridRichTextBoxTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs textChangedEventArgs)
		{
			RichTextBoxExtended richTextBox = (RichTextBoxExtended)sender;
			// The cell's Parent is its TableGrid. The matching DataGrid interaction is found by
			// comparing grids, and the cell's row and column pick the slot whose content is
			// rewritten.
			Grid grid = (Grid)richTextBox.Parent;
			foreach (TransformInteraction element in this.canvasLayer.Children.OfType<TransformInteraction>())
			{
				if (element.Kind == TransformKind.DataGrid && ((TableGrid)((Border)element.Content).Child).Equals(grid))
				{
					var itemOriginal = this.printItemsData.TableItems.First(i => i.Id == element.Id);
					IPrintItemTableRw itemChanged = itemOriginal.GetWritable();
					var textRange = new System.Windows.Documents.TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
					using (var stream = new System.IO.MemoryStream())
					{
						textRange.Save(stream, DataFormats.XamlPackage);
						byte[] contentData = new byte[stream.Length];
						Array.Copy(stream.GetBuffer(), contentData, contentData.Length);
						int row = Grid.GetRow(richTextBox);
						int column = Grid.GetColumn(richTextBox);
						itemChanged.SetContent(row, column, contentData);
					}

					this.printItemsData.Set(itemChanged);
					this.AddUndoOperation(itemOriginal, itemChanged);
				}
			}
		}

		/// <summary>
		/// Called when table grids grid splitter drag completed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="dragCompletedEventArgs">The drag completed arguments.</param>
		private void OnGridSplitterDragCompleted(object sender, DragCompletedEventArgs dragCompletedEventArgs)
		{
			Grid grid = (Grid)((GridSplitter)sender).Parent;
			foreach (TransformInteraction element in this.canvasLayer.Children.OfType<TransformInteraction>())
			{
				if (element.Kind == TransformKind.DataGrid && ((TableGrid)((Border)element.Content).Child).Equals(grid))
				{
					var itemOriginal = this.printItemsData.TableItems.First(i => i.Id == element.Id);
					IPrintItemTableRw itemChanged = itemOriginal.GetWritable();

					var rowHeights = new List<double>();
					// The last row and column definitions are the zero-sized fillers added by
					// TableGridHelper, so both loops stop one short. Example: a grid with 3 row
					// definitions stores 2 heights.
					for (int i = 0; i < grid.RowDefinitions.Count - 1; i++)
					{
						rowHeights.Add(grid.RowDefinitions[i].Height.Value);
					}

					itemChanged.RowHeightPositions = rowHeights.ToArray();
					var columnWidths = new List<double>();
					for (int i = 0; i < grid.ColumnDefinitions.Count - 1; i++)
					{
						columnWidths.Add(grid.ColumnDefinitions[i].Width.Value);
					}

					itemChanged.ColumnWidthPositions = columnWidths.ToArray();
					this.printItemsData.Set(itemChanged);
					this.AddUndoOperation(itemOriginal, itemChanged);
				}
			}
		}

		/// <summary>
		/// Called when restore menu item clicked.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The event arguments.</param>
		private void OnRestoreMenuItemClick(object sender, ExecuteRoutedEventArgs e)
		{
			var button = (Button)sender;
			// The button Tag carries the PrintableSingleShape set when the restore menu was built.
			// Its control is shown again, and the un-hiding is recorded as a change.
			TransformInteraction interaction = ((PrintableSingleShape)button.Tag).Control;
			var itemOriginal = this.printItemsData.SingleShapeItems.First(i => i.Id == interaction.Id);
			IPrintItemSingleShapeRw itemChanged = itemOriginal.GetWritable();
			itemChanged.IsHidden = false;
			this.printItemsData.Set(itemChanged);
			interaction.Visibility = Visibility.Visible;
			this.AddUndoOperation(itemOriginal, itemChanged);
		}

		/// <summary>
		/// Called when arrow changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="eventArgs">The event arguments.</param>
		private void OnArrowChanged(object sender, System.EventArgs eventArgs)
		{
			Arrow arrow = (Arrow)sender;
			// Copies both end points and the arrow-end style into the stored item in one change,
			// so a single undo restores the whole arrow.
			var itemOriginal = this.printItemsData.ArrowItems.First(i => i.Id == arrow.Id);
			IPrintItemArrowRw itemChanged = itemOriginal.GetWritable();
			itemChanged.Position = new Position<double>(arrow.X1, arrow.Y1);
			itemChanged.EndPosition = new Position<double>(arrow.X2, arrow.Y2);
			itemChanged.ArrowEnds = arrow.ArrowEnds;
			this.printItemsData.Set(itemChanged);
			this.AddUndoOperation(itemOriginal, itemChanged);
		}

		/// <summary>
		/// Called when request delete arrow.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="eventArgs">The event arguments.</param>
		private void OnArrowDeleteRequest(object sender, System.EventArgs eventArgs)
		{
			Arrow arrow = (Arrow)sender;
			this.DeleteItem(arrow);
		}

		/// <summary>
		/// Inserts a new image.
		/// </summary>
		/// <param name="key">Image key.</param>
		public void InsertImage(Key16 key)
		{
			// added new entity to data structure
			bool isScalable = this.PrintMode == PrintMode.MeasurementKnitSpecifications;
			IPrintItemImageRw printItemImage = this.printItemsData.CreateNewImage(isScalable);

			// create and add dynamically created ui element and wrap it in transformation visualization
			Image image = FreeImageHelper.CreateImage(LoadImage(key));
			TransformInteraction transformInteraction = new TransformInteraction(TransformKind.Image, printItemImage.Id, this.PrintMode)
			{
				Content = image
			};
			transformInteraction.Changed += new EventHandler<EventArgs<TransformMode, double, double>>(this.OnTransformInteractionChanged);
			this.canvasLayer.Children.Add(transformInteraction);
			Panel.SetZIndex(transformInteraction, 98);

			// set initial position at mouse position
			Point mousePosition = PrintViewModelViewBase.ActiveRightMousePosition;
			Canvas.SetLeft(transformInteraction, mousePosition.X);
			Canvas.SetTop(transformInteraction, mousePosition.Y);

			// update data structure
			printItemImage.Position = new Position<double>(mousePosition.X, mousePosition.Y);
			printItemImage.Scaling = transformInteraction.Scale;
			printItemImage.Rotation = transformInteraction.Rotation;
			printItemImage.Image = key;
			this.printItemsData.Set(printItemImage);
			this.AddUndoOperation(null, printItemImage);
		}

		/// <summary>
		/// Inserts image from given definition.
		/// </summary>
		/// <param name="printItemImage">The definition of image.</param>
		private void InsertImage(IPrintItemImage printItemImage)
		{
			// Works like the private InsertText: a hidden definition creates nothing, and the
			// Changed handler is attached only after position, scale and rotation are applied.
			if (!printItemImage.IsHidden)
			{
				// create and add dynamically created ui element and wrap it in transformation visualization
				Image image = FreeImageHelper.CreateImage(this.LoadImage(printItemImage.Image));
				TransformInteraction transformInteraction = new TransformInteraction(TransformKind.Image, printItemImage.Id, this.PrintMode)
				{
					Content = image
				};
				this.canvasLayer.Children.Add(transformInteraction);
				Panel.SetZIndex(transformInteraction, 98);

				// set initial position
				Canvas.SetLeft(transformInteraction, printItemImage.Position.X);
				Canvas.SetTop(transformInteraction, printItemImage.Position.Y);

				// update data structure
				transformInteraction.Scale = printItemImage.Scaling;
				transformInteraction.Rotation = printItemImage.Rotation;
				transformInteraction.Changed += new EventHandler<EventArgs<TransformMode, double, double>>(this.OnTransformInteractionChanged);
			}
		}

		/// <summary>
		/// Converts a bitmap to a bitmap image, shrunk to the maximum image size if needed.
		/// </summary>
		/// <param name="origBitmap">The original bitmap.</param>
		/// <returns>The bitmap image or null.</returns>
		private BitmapImage GetBitmapImageFromBitmap(System.Drawing.Bitmap origBitmap)
		{
			if (origBitmap != null)
			{
				System.Drawing.Bitmap bitmap = origBitmap;
				// Oversized bitmaps are scaled to fit the 300×200 box with their aspect ratio
				// kept, then centred on a new 300×200 bitmap. The cross-multiplied test compares
				// aspect ratios without division.
				if (origBitmap.Width > MAX_IMAGE_WIDTH || origBitmap.Height > MAX_IMAGE_HEIGHT)
				{
					int left;
					int top;
					int width;
					int height;
					if (origBitmap.Height * MAX_IMAGE_WIDTH > origBitmap.Width * MAX_IMAGE_HEIGHT)
					{
						// Relatively taller than 3:2, so the height becomes 200. Example 200×400:
						// 400·300 exceeds 200·200, so the width is 200·200/400 = 100 and the image
						// is centred at left (300−100)/2 = 100.
						width = origBitmap.Width * MAX_IMAGE_HEIGHT / origBitmap.Height;
						height = MAX_IMAGE_HEIGHT;
						left = (MAX_IMAGE_WIDTH - width) / 2;
						top = 0;
					}
					else
					{
						// Otherwise the width becomes 300. Example 600×200: height 200·300/600 =
						// 100, centred at top (200−100)/2 = 50. Integer division rounds the
						// computed side down.
						width = MAX_IMAGE_WIDTH;
						height = origBitmap.Height * MAX_IMAGE_WIDTH / origBitmap.Width;
						left = 0;
						top = (MAX_IMAGE_HEIGHT - height) / 2;
					}

					bitmap = new System.Drawing.Bitmap(MAX_IMAGE_WIDTH, MAX_IMAGE_HEIGHT);
					using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
					{
						graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
						graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
						graphics.DrawImage(origBitmap, left, top, width, height);
					}
				}

				BitmapImage bitmapImage = new BitmapImage();
				System.IO.MemoryStream stream = new System.IO.MemoryStream();
				// Encoded as PNG into memory and rewound to position 0, so the BitmapImage decodes
				// from the start of the stream.
				bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
				stream.Position = 0;
				bitmapImage.BeginInit();
				bitmapImage.StreamSource = stream;
				bitmapImage.CreateOptions = BitmapCreateOptions.None;
				bitmapImage.CacheOption = BitmapCacheOption.Default;
				bitmapImage.EndInit();
				return bitmapImage;
			}

			// A null bitmap yields null.
			return null;
		}

		private System.Windows.Media.ImageSource LoadImage(Key16 key)
		{
			// Key value 0xFFFE selects the grading definition's Image1, and every other key
			// selects Image2. Both paths need ShapeCollectionViewModel to be set.
			if (key.Key == 0xFFFE)
			{
				var image = ShapeCollectionViewModel.GradingDataViewModel.GradingDefinitionViewModel.Image1;
				if (image == null)
				{
					// Sometimes this can be null ?!
					return ImageLibrary.LoadDrawingBrush("Dummy16", false).CreateBitmap(32, 32, true);
				}

				return GetBitmapImageFromBitmap(image);
			}
			else
			{
				var image = ShapeCollectionViewModel.GradingDataViewModel.GradingDefinitionViewModel.Image2;
				if (image == null)
				{
					// Sometimes this can be null ?!
					return ImageLibrary.LoadDrawingBrush("Dummy16", false).CreateBitmap(32, 32, true);
				}

				return GetBitmapImageFromBitmap(image);
			}
		}

		/// <summary>
		/// Initializes panel from data.
		/// </summary>
		public void InitFromData()
		{
			// Rebuilds texts, images, tables and arrows in that order; each Insert overload skips
			// hidden items. Single shapes are handled in CreateLayout instead. Without an item
			// store, nothing is added.
			if (this.printItemsData != null)
			{
				// texts
				foreach (IPrintItemText printItemText in this.printItemsData.TextItems)
				{
					this.InsertText(printItemText);
				}

				// images
				foreach (IPrintItemImage printItemImage in this.printItemsData.ImageItems)
				{
					this.InsertImage(printItemImage);
				}

				// tables
				foreach (IPrintItemTable printItemTable in this.printItemsData.TableItems)
				{
					this.InsertTable(printItemTable);
				}

				// arrows
				foreach (IPrintItemArrow printItemArrow in this.printItemsData.ArrowItems)
				{
					this.InsertArrow(printItemArrow);
				}
			}
		}

		/// <summary>
		/// Fills placeholders in the box with current values. It returns true only when an untitled
		/// placeholder was replaced; titled replacements leave the result unchanged. Text lacking
		/// either '[' or ']' is left as it is.
		/// </summary>
		public bool ReplacePlaceHolders(RichTextBoxExtended richTextBox)
		{
			var textRange = new System.Windows.Documents.TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
			var result = false;

			if (textRange.Text.Contains("[") && textRange.Text.Contains("]"))
			{
				// For each known placeholder, only the first occurrence of each form is replaced.
				// The Text property is read from the live document on every access, so the indexes
				// already reflect earlier replacements.
				foreach (PlaceHolder placeHolder in PlaceHolders.PossibleHolders)
				{
					var startIndexWithoutTitle = textRange.Text.IndexOf(placeHolder.Name, StringComparison.Ordinal);
					var startIndexWithTitle = textRange.Text.IndexOf(placeHolder.NameWithTitle, StringComparison.Ordinal);

					if (startIndexWithoutTitle >= 0)
					{
						// The character index found in the plain text is used as an offset from
						// the document start. A null position skips the replacement.
						var textStart = textRange.Start.GetPositionAtOffset(startIndexWithoutTitle, LogicalDirection.Forward);
						if (textStart != null)
						{
							var textEnd = textStart.GetPositionAtOffset(placeHolder.Name.Length, LogicalDirection.Forward);
							// Assigning Text replaces the placeholder in the document. The new
							// range is then selected and the box focused.
							var textRangeToReplace = new System.Windows.Documents.TextRange(textStart, textEnd)
							{
								Text = ResolvePlaceHolder(placeHolder),
							};
							richTextBox.Selection.Select(textRangeToReplace.Start, textRangeToReplace.End);
							result = true;
							richTextBox.Focus();
						}
					}

					if (startIndexWithTitle >= 0)
					{
						var textStart = textRange.Start.GetPositionAtOffset(startIndexWithTitle, LogicalDirection.Forward);
						if (textStart != null)
						{
							var textEnd = textStart;
							System.Windows.Documents.TextRange textRangeToReplace;
							// Extends the range one insertion position at a time until its text
							// equals the titled name exactly; the loop relies on reaching that
							// match.
							do
							{
								textEnd = textEnd.GetNextInsertionPosition(LogicalDirection.Forward);
								textRangeToReplace = new System.Windows.Documents.TextRange(textStart, textEnd);
							}
							while (textRangeToReplace.Text != placeHolder.NameWithTitle);

							// The titled form becomes the translated title, a colon and a space,
							// then the value.
							textRangeToReplace.Text = TranslationManager.Translation[placeHolder.TextId].ToString() + ": " + this.ResolvePlaceHolder(placeHolder);
							richTextBox.Selection.Select(textRangeToReplace.Start, textRangeToReplace.End);
							richTextBox.Focus();
						}
					}
				}
			}

			return result;
		}

		private string ResolvePlaceHolder(PlaceHolder placeHolder)
		{
			// Maps a placeholder kind to its current value. An unknown kind throws
			// NotSupportedException carrying the placeholder name, and a null or empty value
			// becomes an empty string.
			string newValue;

			switch (placeHolder.Kind)
			{
				case PlaceHolderKind.CurrentDate:
					// Dates use the current culture's short date format.
					newValue = DateTime.Now.ToShortDateString();
					break;
				case PlaceHolderKind.Filename:
					// Filename property seems not to be complete, so just add .sgsf
					string filename = this.shapeCollectionViewModel.MetaDataViewModel.Name;
					// Example: a name "Jumper" becomes "Jumper.sgsf", while "Jumper.abc" keeps its
					// extension.
					if (string.IsNullOrEmpty(Path.GetExtension(filename)))
					{
						filename += ".sgsf";
					}

					newValue = filename;
					break;
				case PlaceHolderKind.ArticleDescription:
					newValue = shapeCollectionViewModel.GradingDataViewModel.GradingDefinitionViewModel.ArticleDescription;
					break;
				case PlaceHolderKind.Customer:
					newValue = shapeCollectionViewModel.GradingDataViewModel.GradingDefinitionViewModel.Customer;
					break;
				case PlaceHolderKind.CustomerNumber:
					newValue = shapeCollectionViewModel.GradingDataViewModel.GradingDefinitionViewModel.CustomerNumber;
					break;
				case PlaceHolderKind.DeliverDate:
					newValue = shapeCollectionViewModel.GradingDataViewModel.GradingDefinitionViewModel.DeliverDate.ToShortDateString();
					break;
				case PlaceHolderKind.PageNumber:
					// The page number comes from PagerInfo, so the DataContext must be a
					// PrintViewModelBase for this cast.
					newValue = ((PrintViewModelBase)this.DataContext).PagerInfo;
					break;
				case PlaceHolderKind.Retailer:
					newValue = shapeCollectionViewModel.GradingDataViewModel.GradingDefinitionViewModel.Retailer;
					break;
				case PlaceHolderKind.Technician:
					newValue = shapeCollectionViewModel.GradingDataViewModel.GradingDefinitionViewModel.Technician;
					break;
				case PlaceHolderKind.Season:
					newValue = shapeCollectionViewModel.GradingDataViewModel.GradingDefinitionViewModel.Season;
					break;
				case PlaceHolderKind.ShapeSize:
					// A null ShapeSizeDataViewModel gives an empty value instead of throwing.
					newValue = this.ShapeSizeDataViewModel != null ? this.ShapeSizeDataViewModel.Name : string.Empty;
					break;
				case PlaceHolderKind.StyleNumber:
					newValue = shapeCollectionViewModel.GradingDataViewModel.GradingDefinitionViewModel.StyleNumber;
					break;
				case PlaceHolderKind.LinkingGauge:
					newValue = shapeCollectionViewModel.GradingDataViewModel.GradingDefinitionViewModel.LinkingGauge;
					break;
				case PlaceHolderKind.LinkingMaterial:
					newValue = shapeCollectionViewModel.GradingDataViewModel.GradingDefinitionViewModel.LinkingMaterial;
					break;
				case PlaceHolderKind.Comment:
					newValue = string.Empty;
					// The null-conditional covers only a null grading definition. Line feeds are
					// then removed so the comment prints on one line.
					if (!string.IsNullOrEmpty(shapeCollectionViewModel.GradingDataViewModel.GradingDefinitionViewModel?.Comment))
					{
						newValue = shapeCollectionViewModel.GradingDataViewModel.GradingDefinitionViewModel.Comment.Replace("\n", string.Empty);
					}

					break;
				default:
					throw new NotSupportedException(placeHolder.Name);
			}

			if (string.IsNullOrEmpty(newValue))
			{
				return string.Empty;
			}
			else
			{
				return newValue;
			}
		}

		/// <summary>
		/// Inserts a new table.
		/// </summary>
		public void InsertTable()
		{
			// added new entity to data structure
			bool isScalable = this.PrintMode == PrintMode.MeasurementKnitSpecifications;
			// Builds a fresh table of two rows and two columns, writes each cell's default text
			// into the item, then places it at the right-click point and records the insertion.
			IPrintItemTableRw printItemTable = this.printItemsData.CreateNewTable(isScalable);

			// create and add dynamically created ui element and wrap it in transformation visualization
			TransformInteraction transformInteraction = new TransformInteraction(TransformKind.DataGrid, printItemTable.Id, this.PrintMode);
			transformInteraction.Changed += new EventHandler<EventArgs<TransformMode, double, double>>(this.OnTransformInteractionChanged);
			// Tables also listen to VisibilityChanged, which shows or hides the row and column
			// edit bars.
			transformInteraction.VisibilityChanged += new EventHandler<EventArgs<bool>>(this.OnVisibilityInteractionChanged);
			// A Border holding a TableGrid is the structure every table lookup in this class casts
			// to.
			Border border = new Border
			{
				BorderThickness = new Thickness(1),
				BorderBrush = Brushes.Black
			};
			// Margins of -1 on the right and bottom let the grid extend one pixel past the border
			// on those sides.
			TableGrid grid = new TableGrid
			{
				Margin = new Thickness(0, 0, -1, -1),
				Background = Brushes.White
			};

			// start with two rows and two columns
			TableGridHelper.AddRow(grid, printItemTable.RowHeightPositions.Last(), TranslationManager.Translation["Printing_NewText"].ToString());
			// Order matters. The first grid row exists before any column, so each AddColumn
			// creates a cell for it, and the final AddRow creates cells for both columns. The data
			// grows before each grid step, and the grid takes its width or height from the data's
			// last entry, so the new item must start with one row height.
			printItemTable.AddColumn();
			TableGridHelper.AddColumn(grid, printItemTable.ColumnWidthPositions.Last(), TranslationManager.Translation["Printing_NewText"].ToString());
			printItemTable.AddColumn();
			TableGridHelper.AddColumn(grid, printItemTable.ColumnWidthPositions.Last(), TranslationManager.Translation["Printing_NewText"].ToString());
			printItemTable.AddRow();
			TableGridHelper.AddRow(grid, printItemTable.RowHeightPositions.Last(), TranslationManager.Translation["Printing_NewText"].ToString());

			// The data's row and column counts must match the grid, because GetTextBoxExtended
			// returns null for a missing cell and the next line would then throw.
			for (int row = 0; row < printItemTable.RowHeightPositions.Length; row++)
			{
				for (int column = 0; column < printItemTable.ColumnWidthPositions.Length; column++)
				{
					RichTextBoxExtended richTextBox = TableGridHelper.GetTextBoxExtended(grid, row, column);
					var textRange = new System.Windows.Documents.TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
					using (var stream = new System.IO.MemoryStream())
					{
						textRange.Save(stream, DataFormats.XamlPackage);
						byte[] contentData = new byte[stream.Length];
						Array.Copy(stream.GetBuffer(), contentData, contentData.Length);
						printItemTable.SetContent(row, column, contentData);
					}
				}
			}

			// Cell and splitter handlers are attached only after the default content is stored, so
			// building the table records no cell edits.
			this.AttachEventHandler(grid);
			border.Child = grid;
			transformInteraction.Content = border;
			this.canvasLayer.Children.Add(transformInteraction);
			Panel.SetZIndex(transformInteraction, 98);

			// set initial position at mouse position
			Point mousePosition = PrintViewModelViewBase.ActiveRightMousePosition;
			Canvas.SetLeft(transformInteraction, mousePosition.X);
			Canvas.SetTop(transformInteraction, mousePosition.Y);

			// update data structure
			printItemTable.Position = new Position<double>(mousePosition.X, mousePosition.Y);
			printItemTable.Scaling = transformInteraction.Scale;
			printItemTable.Rotation = transformInteraction.Rotation;
			this.printItemsData.Set(printItemTable);
			this.AddUndoOperation(null, printItemTable);
		}

		/// <summary>
		/// Creates table from given definition.
		/// </summary>
		/// <param name="printItemTable">The definition of table.</param>
		public void InsertTable(IPrintItemTable printItemTable)
		{
			// A hidden table creates nothing.
			if (printItemTable.IsHidden)
			{
				return;
			}

			TransformInteraction transformInteraction = new TransformInteraction(TransformKind.DataGrid, printItemTable.Id, this.PrintMode);
			Border border = new Border
			{
				BorderThickness = new Thickness(1),
				BorderBrush = Brushes.Black
			};
			TableGrid grid = new TableGrid
			{
				Margin = new Thickness(0, 0, -1, -1),
				Background = Brushes.White
			};

			// Rebuilds in the same order as a new table: the first row, then every column, which
			// creates the row 0 cells, then the remaining rows, each creating one cell per column.
			// Cells start without text, and the stored content is loaded into each one below.
			TableGridHelper.AddRow(grid, printItemTable.RowHeightPositions[0], null);
			foreach (double width in printItemTable.ColumnWidthPositions)
			{
				TableGridHelper.AddColumn(grid, width, null);
			}

			for (int row = 1; row < printItemTable.RowHeightPositions.Length; row++)
			{
				TableGridHelper.AddRow(grid, printItemTable.RowHeightPositions[row], null);
			}

			for (int row = 0; row < printItemTable.RowHeightPositions.Length; row++)
			{
				for (int column = 0; column < printItemTable.ColumnWidthPositions.Length; column++)
				{
					RichTextBoxExtended richTextBox = TableGridHelper.GetTextBoxExtended(grid, row, column);
					var textRange = new System.Windows.Documents.TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
					// GetContent must hold XamlPackage data for every cell position.
					using (var stream = new System.IO.MemoryStream(printItemTable.GetContent(row, column)))
					{
						textRange.Load(stream, DataFormats.XamlPackage);
					}

					if (!IsEditMode)
					{
						richTextBox.IsReadOnly = true;
					}
				}
			}

			// Handlers are attached after loading, so restoring the content writes nothing back to
			// the store.
			this.AttachEventHandler(grid);
			border.Child = grid;
			transformInteraction.Content = border;
			this.canvasLayer.Children.Add(transformInteraction);
			Panel.SetZIndex(transformInteraction, 98);

			// set initial position
			Canvas.SetLeft(transformInteraction, printItemTable.Position.X);
			Canvas.SetTop(transformInteraction, printItemTable.Position.Y);

			transformInteraction.Scale = printItemTable.Scaling;
			transformInteraction.Rotation = printItemTable.Rotation;
			// Change handlers are attached last, after scale and rotation have been restored.
			transformInteraction.Changed += new EventHandler<EventArgs<TransformMode, double, double>>(this.OnTransformInteractionChanged);
			transformInteraction.VisibilityChanged += new EventHandler<EventArgs<bool>>(this.OnVisibilityInteractionChanged);
		}

		/// <summary>
		/// Attaches the event handlers of the table cells and splitters.
		/// </summary>
		/// <param name="tableGrid">The table grid.</param>
		private void AttachEventHandler(TableGrid tableGrid)
		{
			// Cells report text edits, splitters report finished drags, and other children are
			// ignored. The grid's Loaded handler focuses cell (0, 0) each time the grid is loaded.
			foreach (object child in tableGrid.Children)
			{
				RichTextBoxExtended richTextBox = child as RichTextBoxExtended;
				if (richTextBox != null)
				{
					richTextBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.OnGridRichTextBoxTextChanged);
				}
				else
				{
					GridSplitter gridSplitter = child as GridSplitter;
					if (gridSplitter != null)
					{
						gridSplitter.DragCompleted += new DragCompletedEventHandler(this.OnGridSplitterDragCompleted);
					}
				}
			}

			tableGrid.Loaded += new RoutedEventHandler(this.OnTableGridLoaded);
		}

		/// <summary>
		/// Shows or hides the row and column edit elements of a table.
		/// </summary>
		/// <param name="sender">The transformation interaction.</param>
		/// <param name="eventArgs">True to show the edit elements.</param>
		private void OnVisibilityInteractionChanged(object sender, EventArgs<bool> eventArgs)
		{
			// True fills the zero-sized filler column and filler row with edit bars. Each real row
			// and each real column gets an add button, plus a remove button when at least two rows
			// or columns exist. False collapses the fillers and removes every Grid child; the code
			// here adds Grid children only as these bars.
			TransformInteraction interaction = (TransformInteraction)sender;
			TableGrid tableGrid = (TableGrid)((Border)interaction.Content).Child;
			if (eventArgs.Argument)
			{
				// edit elements for rows
				bool canDelete = tableGrid.RowDefinitions.Count > 2;
				tableGrid.ColumnDefinitions.Last().Width = new GridLength(canDelete ? 32 : 16);
				for (int row = 0; row < tableGrid.RowDefinitions.Count - 1; row++)
				{
					// The bar's Tag holds its row index, which OnInsertRow and OnDeleteRow read
					// back.
					Grid addRowGrid = new Grid
					{
						Background = Brushes.LightGray,
						Tag = row
					};
					addRowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(16) });
					if (canDelete)
					{
						addRowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(16) });
					}

					Rectangle addRectangle = new Rectangle
					{
						Fill = ImageLibrary.LoadDrawingBrush("ZoomPlus16", false),
						Width = 16,
						Height = 16,
						VerticalAlignment = VerticalAlignment.Center,
						HorizontalAlignment = HorizontalAlignment.Center,
						ToolTip = TranslationManager.Translation["Printing_TableAddRow"].ToString()
					};
					ContextMenu contextMenu = new ContextMenu();
					Menu menu = new Menu();
					contextMenu.Items.Add(menu);
					Button appendButton = new Button
					{
						Label = TranslationManager.Translation["Printing_InsertNewRow"].ToString()
					};
					// The context menu appends a row at the end, while a left click inserts one
					// before this bar's row.
					appendButton.Click += (o, args) => this.OnInsertRow(addRowGrid, tableGrid, interaction, true);
					menu.Items.Add(appendButton);
					addRectangle.ContextMenu = contextMenu;
					addRectangle.MouseLeftButtonDown += (o, args) => this.OnInsertRow(addRowGrid, tableGrid, interaction, false);
					addRowGrid.Children.Add(addRectangle);
					Grid.SetColumn(addRectangle, 0);

					if (canDelete)
					{
						Rectangle deleteRectangle = new Rectangle
						{
							Fill = ImageLibrary.LoadDrawingBrush("ZoomMinus16", false),
							Width = 16,
							Height = 16,
							VerticalAlignment = VerticalAlignment.Center,
							HorizontalAlignment = HorizontalAlignment.Center,
							ToolTip = TranslationManager.Translation["Printing_TableRemoveRow"].ToString()
						};
						deleteRectangle.MouseLeftButtonDown += (o, args) => this.OnDeleteRow(addRowGrid, tableGrid, interaction);
						addRowGrid.Children.Add(deleteRectangle);
						Grid.SetColumn(deleteRectangle, 1);
					}

					tableGrid.Children.Add(addRowGrid);
					// Each bar sits in the filler column beside its row.
					Grid.SetColumn(addRowGrid, tableGrid.ColumnDefinitions.Count - 1);
					Grid.SetRow(addRowGrid, row);
					Panel.SetZIndex(addRowGrid, 0);
				}

				// edit elements for columns
				canDelete = tableGrid.ColumnDefinitions.Count > 2;
				// The filler row is always 16 high, whether or not column deletion is offered.
				tableGrid.RowDefinitions.Last().Height = new GridLength(16);
				for (int column = 0; column < tableGrid.ColumnDefinitions.Count - 1; column++)
				{
					Grid addColumnGrid = new Grid
					{
						Background = Brushes.LightGray,
						Tag = column,
						HorizontalAlignment = HorizontalAlignment.Stretch
					};
					addColumnGrid.ColumnDefinitions.Add(new ColumnDefinition());
					if (canDelete)
					{
						addColumnGrid.ColumnDefinitions.Add(new ColumnDefinition());
					}

					Rectangle addRectangle = new Rectangle
					{
						Fill = ImageLibrary.LoadDrawingBrush("ZoomPlus16", false),
						Width = 16,
						Height = 16,
						VerticalAlignment = VerticalAlignment.Center,
						HorizontalAlignment = HorizontalAlignment.Center,
						ToolTip = TranslationManager.Translation["Printing_TableAddColumn"].ToString()
					};
					ContextMenu contextMenu = new ContextMenu();
					Menu menu = new Menu();
					contextMenu.Items.Add(menu);
					Button appendButton = new Button
					{
						Label = TranslationManager.Translation["Printing_InsertNewColumn"].ToString()
					};
					appendButton.Click += (o, args) => this.OnInsertColumn(addColumnGrid, tableGrid, interaction, true);
					menu.Items.Add(appendButton);
					addRectangle.ContextMenu = contextMenu;
					addRectangle.MouseLeftButtonDown += (o, args) => this.OnInsertColumn(addColumnGrid, tableGrid, interaction, false);
					addColumnGrid.Children.Add(addRectangle);
					Grid.SetColumn(addRectangle, 0);

					if (canDelete)
					{
						Rectangle deleteRectangle = new Rectangle
						{
							Fill = ImageLibrary.LoadDrawingBrush("ZoomMinus16", false),
							Width = 16,
							Height = 16,
							VerticalAlignment = VerticalAlignment.Center,
							HorizontalAlignment = HorizontalAlignment.Center,
							ToolTip = TranslationManager.Translation["Printing_TableRemoveColumn"].ToString()
						};
						deleteRectangle.MouseLeftButtonDown += (o, args) => this.OnDeleteColumn(addColumnGrid, tableGrid, interaction);
						addColumnGrid.Children.Add(deleteRectangle);
						Grid.SetColumn(deleteRectangle, 1);
					}

					tableGrid.Children.Add(addColumnGrid);
					Grid.SetColumn(addColumnGrid, column);
					// Column bars sit in the filler row below their column.
					Grid.SetRow(addColumnGrid, tableGrid.RowDefinitions.Count - 1);
					Panel.SetZIndex(addColumnGrid, 0);
				}

				return;
			}

			// hide edit elements
			tableGrid.ColumnDefinitions.Last().Width = new GridLength(0);
			tableGrid.RowDefinitions.Last().Height = new GridLength(0);
			// ToList takes a snapshot, so the bars can be removed while iterating.
			foreach (Grid editGrid in tableGrid.Children.OfType<Grid>().ToList())
			{
				tableGrid.Children.Remove(editGrid);
			}
		}

		private void OnInsertColumn(object sender, TableGrid tableGrid, TransformInteraction interaction, bool onlyAppend)
		{
			// Edit bars are removed first because they occupy the filler column and row, which
			// AddColumn turns into real cells. They are rebuilt at the end with fresh index Tags.
			this.OnVisibilityInteractionChanged(interaction, new EventArgs<bool>(false));
			if (onlyAppend)
			{
				// New columns are 100 wide and filled with translated default text. They are
				// appended after the last column or inserted before the bar's index.
				TableGridHelper.AddColumn(tableGrid, 100, TranslationManager.Translation["Printing_NewColumn"].ToString());
			}
			else
			{
				int columnIndex = (int)((Grid)sender).Tag;
				TableGridHelper.InsertColumn(tableGrid, columnIndex, 100, TranslationManager.Translation["Printing_NewColumn"].ToString());
			}

			// Removing and then adding the handler gives newly created splitters one subscription
			// and does not add a second one to existing splitters.
			foreach (GridSplitter gridSplitter in tableGrid.Children.OfType<GridSplitter>())
			{
				gridSplitter.DragCompleted -= new DragCompletedEventHandler(this.OnGridSplitterDragCompleted);
				gridSplitter.DragCompleted += new DragCompletedEventHandler(this.OnGridSplitterDragCompleted);
			}

			var itemOriginal = this.printItemsData.TableItems.First(t => t.Id == interaction.Id);
			IPrintItemTableRw itemChanged = itemOriginal.GetWritable();
			// The stored table grows by one column. Its sizes and every cell's content are then
			// overwritten from the grid, so the data follows the grid's actual layout.
			itemChanged.AddColumn();

			var rowHeights = new List<double>();
			for (int i = 0; i < tableGrid.RowDefinitions.Count - 1; i++)
			{
				rowHeights.Add(tableGrid.RowDefinitions[i].Height.Value);
			}

			itemChanged.RowHeightPositions = rowHeights.ToArray();
			var columnWidths = new List<double>();
			for (int i = 0; i < tableGrid.ColumnDefinitions.Count - 1; i++)
			{
				columnWidths.Add(tableGrid.ColumnDefinitions[i].Width.Value);
			}

			itemChanged.ColumnWidthPositions = columnWidths.ToArray();
			for (int row = 0; row < itemChanged.RowHeightPositions.Length; row++)
			{
				for (int column = 0; column < itemChanged.ColumnWidthPositions.Length; column++)
				{
					RichTextBoxExtended richTextBox = TableGridHelper.GetTextBoxExtended(tableGrid, row, column);
					// The same remove-then-add pattern gives new cells their text handler without
					// doubling it on old ones.
					richTextBox.TextChanged -= new System.Windows.Controls.TextChangedEventHandler(this.OnGridRichTextBoxTextChanged);
					richTextBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.OnGridRichTextBoxTextChanged);
					var textRange = new System.Windows.Documents.TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
					using (var stream = new System.IO.MemoryStream())
					{
						textRange.Save(stream, DataFormats.XamlPackage);
						byte[] contentData = new byte[stream.Length];
						Array.Copy(stream.GetBuffer(), contentData, contentData.Length);
						itemChanged.SetContent(row, column, contentData);
					}
				}
			}

			this.printItemsData.Set(itemChanged);
			this.AddUndoOperation(itemOriginal, itemChanged);
			this.OnVisibilityInteractionChanged(interaction, new EventArgs<bool>(true));
		}

		private void OnDeleteColumn(object sender, TableGrid tableGrid, TransformInteraction interaction)
		{
			// The index is read from the bar before the bars are removed. The column's cells and
			// its vertical splitter are dropped, and everything to its right shifts left by one.
			int columnIndex = (int)((Grid)sender).Tag;
			this.OnVisibilityInteractionChanged(interaction, new EventArgs<bool>(false));
			TableGridHelper.DeleteColumn(tableGrid, columnIndex);

			var itemOriginal = this.printItemsData.TableItems.First(t => t.Id == interaction.Id);
			IPrintItemTableRw itemChanged = itemOriginal.GetWritable();
			// RemoveColumn shrinks the stored table, then sizes and contents are rewritten from
			// the grid, as in OnInsertColumn.
			itemChanged.RemoveColumn();

			var rowHeights = new List<double>();
			for (int i = 0; i < tableGrid.RowDefinitions.Count - 1; i++)
			{
				rowHeights.Add(tableGrid.RowDefinitions[i].Height.Value);
			}

			itemChanged.RowHeightPositions = rowHeights.ToArray();
			var columnWidths = new List<double>();
			for (int i = 0; i < tableGrid.ColumnDefinitions.Count - 1; i++)
			{
				columnWidths.Add(tableGrid.ColumnDefinitions[i].Width.Value);
			}

			itemChanged.ColumnWidthPositions = columnWidths.ToArray();
			for (int row = 0; row < itemChanged.RowHeightPositions.Length; row++)
			{
				for (int column = 0; column < itemChanged.ColumnWidthPositions.Length; column++)
				{
					RichTextBoxExtended richTextBox = TableGridHelper.GetTextBoxExtended(tableGrid, row, column);
					var textRange = new System.Windows.Documents.TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
					using (var stream = new System.IO.MemoryStream())
					{
						textRange.Save(stream, DataFormats.XamlPackage);
						byte[] contentData = new byte[stream.Length];
						Array.Copy(stream.GetBuffer(), contentData, contentData.Length);
						itemChanged.SetContent(row, column, contentData);
					}
				}
			}

			this.printItemsData.Set(itemChanged);
			this.AddUndoOperation(itemOriginal, itemChanged);
			this.OnVisibilityInteractionChanged(interaction, new EventArgs<bool>(true));
		}

		private void OnInsertRow(object sender, TableGrid tableGrid, TransformInteraction interaction, bool onlyAppend)
		{
			this.OnVisibilityInteractionChanged(interaction, new EventArgs<bool>(false));
			if (onlyAppend)
			{
				// New rows are 30 high; otherwise this matches OnInsertColumn, with rows in place
				// of columns.
				TableGridHelper.AddRow(tableGrid, 30, TranslationManager.Translation["Printing_NewRow"].ToString());
			}
			else
			{
				int rowIndex = (int)((Grid)sender).Tag;
				TableGridHelper.InsertRow(tableGrid, rowIndex, 30, TranslationManager.Translation["Printing_NewRow"].ToString());
			}

			foreach (GridSplitter gridSplitter in tableGrid.Children.OfType<GridSplitter>())
			{
				gridSplitter.DragCompleted -= new DragCompletedEventHandler(this.OnGridSplitterDragCompleted);
				gridSplitter.DragCompleted += new DragCompletedEventHandler(this.OnGridSplitterDragCompleted);
			}

			var itemOriginal = this.printItemsData.TableItems.First(t => t.Id == interaction.Id);
			IPrintItemTableRw itemChanged = itemOriginal.GetWritable();
			itemChanged.AddRow();

			var rowHeights = new List<double>();
			for (int i = 0; i < tableGrid.RowDefinitions.Count - 1; i++)
			{
				rowHeights.Add(tableGrid.RowDefinitions[i].Height.Value);
			}

			itemChanged.RowHeightPositions = rowHeights.ToArray();
			var columnWidths = new List<double>();
			for (int i = 0; i < tableGrid.ColumnDefinitions.Count - 1; i++)
			{
				columnWidths.Add(tableGrid.ColumnDefinitions[i].Width.Value);
			}

			itemChanged.ColumnWidthPositions = columnWidths.ToArray();
			for (int row = 0; row < itemChanged.RowHeightPositions.Length; row++)
			{
				for (int column = 0; column < itemChanged.ColumnWidthPositions.Length; column++)
				{
					RichTextBoxExtended richTextBox = TableGridHelper.GetTextBoxExtended(tableGrid, row, column);
					richTextBox.TextChanged -= new System.Windows.Controls.TextChangedEventHandler(this.OnGridRichTextBoxTextChanged);
					richTextBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.OnGridRichTextBoxTextChanged);
					var textRange = new System.Windows.Documents.TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
					using (var stream = new System.IO.MemoryStream())
					{
						textRange.Save(stream, DataFormats.XamlPackage);
						byte[] contentData = new byte[stream.Length];
						Array.Copy(stream.GetBuffer(), contentData, contentData.Length);
						itemChanged.SetContent(row, column, contentData);
					}
				}
			}

			this.printItemsData.Set(itemChanged);
			this.AddUndoOperation(itemOriginal, itemChanged);
			this.OnVisibilityInteractionChanged(interaction, new EventArgs<bool>(true));
		}

		private void OnDeleteRow(object sender, TableGrid tableGrid, TransformInteraction interaction)
		{
			this.OnVisibilityInteractionChanged(interaction, new EventArgs<bool>(false));
			// Matches OnDeleteColumn, with rows in place of columns.
			int rowIndex = (int)((Grid)sender).Tag;
			TableGridHelper.DeleteRow(tableGrid, rowIndex);

			var itemOriginal = this.printItemsData.TableItems.First(t => t.Id == interaction.Id);
			IPrintItemTableRw itemChanged = itemOriginal.GetWritable();
			itemChanged.RemoveRow();

			var rowHeights = new List<double>();
			for (int i = 0; i < tableGrid.RowDefinitions.Count - 1; i++)
			{
				rowHeights.Add(tableGrid.RowDefinitions[i].Height.Value);
			}

			itemChanged.RowHeightPositions = rowHeights.ToArray();
			var columnWidths = new List<double>();
			for (int i = 0; i < tableGrid.ColumnDefinitions.Count - 1; i++)
			{
				columnWidths.Add(tableGrid.ColumnDefinitions[i].Width.Value);
			}

			itemChanged.ColumnWidthPositions = columnWidths.ToArray();
			for (int row = 0; row < itemChanged.RowHeightPositions.Length; row++)
			{
				for (int column = 0; column < itemChanged.ColumnWidthPositions.Length; column++)
				{
					RichTextBoxExtended richTextBox = TableGridHelper.GetTextBoxExtended(tableGrid, row, column);
					var textRange = new System.Windows.Documents.TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
					using (var stream = new System.IO.MemoryStream())
					{
						textRange.Save(stream, DataFormats.XamlPackage);
						byte[] contentData = new byte[stream.Length];
						Array.Copy(stream.GetBuffer(), contentData, contentData.Length);
						itemChanged.SetContent(row, column, contentData);
					}
				}
			}

			this.printItemsData.Set(itemChanged);
			this.AddUndoOperation(itemOriginal, itemChanged);
			this.OnVisibilityInteractionChanged(interaction, new EventArgs<bool>(true));
		}

		private void OnTableGridLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			// give focus to the first cell
			RichTextBoxExtended richTextBox = TableGridHelper.GetTextBoxExtended(sender as TableGrid, 0, 0);
			richTextBox.Focus();
			richTextBox.SelectAll();
		}

		/// <summary>
		/// Adds an undo operation and marks the panel as modified.
		/// </summary>
		/// <param name="itemOriginal">The original item, null for an inserted item.</param>
		/// <param name="itemChanged">The changed item, null for a deleted item.</param>
		private void AddUndoOperation(IPrintItemBase itemOriginal, IPrintItemBaseRw itemChanged)
		{
			// The list is trimmed through RemoveAllAfterCurrentPosition, and the new entry is
			// appended. Setting the position to Count − 1 makes the new entry current, so the next
			// Undo starts from it.
			this.undoList.RemoveAllAfterCurrentPosition();
			this.undoList.Add(new UndoItem(this) { Original = itemOriginal, Changed = itemChanged });
			this.undoList.CurrentPosition = this.undoList.Count - 1;
			this.IsModified = true;
		}

		private void Undo()
		{
			// Applies the inverse of the current entry, then moves the position back by one.
			// Callers check CanUndo first.
			this.IsModified = true;
			UndoItem undoItem = this.undoList.Current;
			IPrintItemBase itemOriginal = undoItem.Original;
			IPrintItemBaseRw itemChanged = undoItem.Changed;
			// A null original means an insertion. The control is searched by Id among interactions
			// first, then among arrows, and is removed together with its stored item.
			if (itemOriginal == null)
			{
				// item was inserted, so remove it
				TransformInteraction transformInteraction = this.GetInteractionById(itemChanged.Id);
				if (transformInteraction != null)
				{
					this.printItemsData.Remove((IPrintItemBase)itemChanged);
					this.canvasLayer.Children.Remove(transformInteraction);
				}
				else
				{
					Arrow arrow = this.GetArrowById(itemChanged.Id);
					if (arrow != null)
					{
						this.printItemsData.Remove((IPrintItemBase)itemChanged);
						this.canvasLayer.Children.Remove(arrow);
					}
				}
			}
			else if (itemChanged == null)
			{
				// item was deleted, so insert it again
				if (itemOriginal is IPrintItemText printItemText)
				{
					// A deletion is undone by rebuilding the control from the original definition
					// and storing it again. Single shapes never come here, because their deletion
					// is recorded as a change.
					this.InsertText(printItemText);
				}
				else if (itemOriginal is IPrintItemTable printItemTable)
				{
					this.InsertTable(printItemTable);
				}
				else if (itemOriginal is IPrintItemArrow printItemArrow)
				{
					this.InsertArrow(printItemArrow);
				}
				else if (itemOriginal is IPrintItemImage printItemImage)
				{
					this.InsertImage(printItemImage);
				}

				this.printItemsData.Set((IPrintItemBaseRw)itemOriginal);
			}
			else
			{
				// item was changed, so restore the original
				TransformInteraction interaction = this.GetInteractionById(itemOriginal.Id);
				// A change is undone by removing the control and building it again from the
				// original. Single shapes stay on the canvas, so their original is re-read into
				// the existing PrintableSingleShape instead.
				if (interaction != null)
				{
					switch (interaction.Kind)
					{
						case TransformKind.Text:
							{
								IPrintItemText printItemText = (IPrintItemText)itemOriginal;
								this.canvasLayer.Children.Remove(interaction);
								this.InsertText(printItemText);
								this.printItemsData.Set((IPrintItemBaseRw)printItemText);
								break;
							}

						case TransformKind.Image:
							{
								IPrintItemImage printItemImage = (IPrintItemImage)itemOriginal;
								this.canvasLayer.Children.Remove(interaction);
								this.InsertImage(printItemImage);
								this.printItemsData.Set((IPrintItemBaseRw)printItemImage);
								break;
							}

						case TransformKind.DataGrid:
							{
								IPrintItemTable printItemTable = (IPrintItemTable)itemOriginal;
								this.canvasLayer.Children.Remove(interaction);
								this.InsertTable(printItemTable);
								this.printItemsData.Set((IPrintItemBaseRw)printItemTable);
								break;
							}

						case TransformKind.SingleShape:
							{
								IPrintItemSingleShape printItemSingleShape = (IPrintItemSingleShape)itemOriginal;
								this.printableSingleShapes.First(s => s.Control == interaction).InitFromData(printItemSingleShape);
								this.printItemsData.Set((IPrintItemBaseRw)printItemSingleShape);
								break;
							}
					}
				}
				else
				{
					// An Id that matches no interaction may belong to an arrow, which is rebuilt
					// the same way.
					Arrow arrow = this.GetArrowById(itemOriginal.Id);
					if (arrow != null)
					{
						IPrintItemArrow printItemArrow = (IPrintItemArrow)itemOriginal;
						this.canvasLayer.Children.Remove(arrow);
						this.InsertArrow(printItemArrow);
						this.printItemsData.Set((IPrintItemBaseRw)printItemArrow);
					}
				}
			}

			// The position is decremented even when no control matched the Id.
			this.undoList.CurrentPosition--;
		}

		private void Redo()
		{
			this.IsModified = true;
			// Moves forward first and then reapplies the entry that is now current, the mirror of
			// Undo, which applies first and then steps back.
			this.undoList.CurrentPosition++;
			UndoItem undoItem = this.undoList.Current;
			IPrintItemBase itemOriginal = undoItem.Original;
			IPrintItemBaseRw itemChanged = undoItem.Changed;
			if (itemOriginal == null)
			{
				// item was inserted, so insert it again
				if (itemChanged is IPrintItemText printItemText)
				{
					// An insertion is replayed by rebuilding its control from the changed
					// definition.
					this.InsertText(printItemText);
				}
				else if (itemChanged is IPrintItemTable printItemTable)
				{
					this.InsertTable(printItemTable);
				}
				else if (itemChanged is IPrintItemArrow printItemArrow)
				{
					this.InsertArrow(printItemArrow);
				}
				else if (itemChanged is IPrintItemImage printItemImage)
				{
					this.InsertImage(printItemImage);
				}

				this.printItemsData.Set(itemChanged);
			}
			else if (itemChanged == null)
			{
				// item was deleted, so remove it again
				TransformInteraction transformInteraction = this.GetInteractionById(itemOriginal.Id);
				// A deletion is replayed by removing the item from the store and the control from
				// the canvas.
				if (transformInteraction != null)
				{
					this.printItemsData.Remove(itemOriginal);
					this.canvasLayer.Children.Remove(transformInteraction);
				}
				else
				{
					Arrow arrow = this.GetArrowById(itemOriginal.Id);
					if (arrow != null)
					{
						this.printItemsData.Remove(itemOriginal);
						this.canvasLayer.Children.Remove(arrow);
					}
				}
			}
			else
			{
				// item was changed, so apply the change again
				TransformInteraction interaction = this.GetInteractionById(itemOriginal.Id);
				// A change is replayed from the changed definition, just as Undo rebuilds from the
				// original.
				if (interaction != null)
				{
					switch (interaction.Kind)
					{
						case TransformKind.Text:
							{
								IPrintItemText printItemText = (IPrintItemText)itemChanged;
								this.canvasLayer.Children.Remove(interaction);
								this.InsertText(printItemText);
								this.printItemsData.Set((IPrintItemBaseRw)printItemText);
								break;
							}

						case TransformKind.Image:
							{
								IPrintItemImage printItemImage = (IPrintItemImage)itemChanged;
								this.canvasLayer.Children.Remove(interaction);
								this.InsertImage(printItemImage);
								this.printItemsData.Set((IPrintItemBaseRw)printItemImage);
								break;
							}

						case TransformKind.DataGrid:
							{
								IPrintItemTable printItemTable = (IPrintItemTable)itemChanged;
								this.canvasLayer.Children.Remove(interaction);
								this.InsertTable(printItemTable);
								this.printItemsData.Set((IPrintItemBaseRw)printItemTable);
								break;
							}

						case TransformKind.SingleShape:
							{
								IPrintItemSingleShape printItemSingleShape = (IPrintItemSingleShape)itemChanged;
								this.printableSingleShapes.First(s => s.Control == interaction).InitFromData(printItemSingleShape);
								this.printItemsData.Set((IPrintItemBaseRw)printItemSingleShape);
								break;
							}
					}
				}
				else
				{
					Arrow arrow = this.GetArrowById(itemOriginal.Id);
					if (arrow != null)
					{
						IPrintItemArrow printItemArrow = (IPrintItemArrow)itemChanged;
						this.canvasLayer.Children.Remove(arrow);
						this.InsertArrow(printItemArrow);
						this.printItemsData.Set((IPrintItemBaseRw)printItemArrow);
					}
				}
			}
		}

		private TransformInteraction GetInteractionById(Guid id)
		{
			// Returns the first direct canvas child with this Id, or null; interactions nested
			// inside a Canvas wrapper are not searched.
			foreach (TransformInteraction transformInteraction in this.canvasLayer.Children.OfType<TransformInteraction>())
			{
				if (transformInteraction.Id == id)
				{
					return transformInteraction;
				}
			}

			return null;
		}

		private Arrow GetArrowById(Guid id)
		{
			// Same direct-child scan as GetInteractionById, restricted to arrows.
			foreach (Arrow arrow in this.canvasLayer.Children.OfType<Arrow>())
			{
				if (arrow.Id == id)
				{
					return arrow;
				}
			}

			return null;
		}

		#endregion public methods

		#region properties

		/// <summary>
		/// Gets the page size of printer of current group.
		/// </summary>
		public Size PageSize { get; set; }

		/// <summary>
		/// Gets or sets the pixels per cm.
		/// </summary>
		public double PixelsPerCm { get; set; }

		/// <summary>
		/// Gets a value indicating whether the print mode is measurement or knit.
		/// </summary>
		public bool IsPrintMeasurementKnitSpecifications { get; set; }

		/// <summary>
		/// Gets the print mode.
		/// </summary>
		public PrintMode PrintMode { get; }

		/// <summary>
		/// Gets a value indicating whether this instance has been modified.
		/// </summary>
		internal bool IsModified { get; private set; }

		/// <summary>
		/// Gets or sets a value indicating whether the current mode is edit mode.
		/// </summary>
		public static bool IsEditMode { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the print out is true scaling.
		/// </summary>
		public static bool IsTrueScaling { get; set; }

		/// <summary>
		/// This property is for debugging purposes.
		/// </summary>
		public string Display { get; set; }

		#endregion properties

		public void CreateLayout(int tableWidth)
		{
			// Rebuilds the whole canvas: shapes first, then free items from data, then the shape
			// layout, and finally the shape data. tableWidth is the horizontal space kept free
			// beside the shapes.
			this.canvasLayer.Children.Clear();

			// prepare fabric pieces
			if (this.FabricPieces != null)
			{
				foreach (ITableItemFabricPieceViewModel vm in this.FabricPieces)
				{
					// Each fabric piece needs a single shape whose FabricPieceKey.Key matches, or
					// First throws. ShapeSizeDataViewModel must therefore be set.
					var s = ShapeSizeDataViewModel.SingleShapeCollection.First(s => s.FabricPieceKey.Key == vm.Key.Key);

					if (this.shapeCollectionViewModel == null)
					{
						// The first shape's collection becomes the panel's collection only when
						// none was assigned; image loading and placeholder values use it.
						this.shapeCollectionViewModel = s.ShapeCollectionViewModel;
					}

					// Under true scaling the shape is built as not measurement/knit, whatever the
					// panel's own setting is.
					PrintableSingleShape item = new PrintableSingleShape(vm, this.PrintMode)
					{
						SingleShapeDataViewModel = s,
						IsPrintMeasurementKnitSpecifications = IsTrueScaling ? false : this.IsPrintMeasurementKnitSpecifications,
					};
					item.CreatePath();
					this.printableSingleShapes.Add(item);
					this.canvasLayer.Children.Add(item.Control);
					// Whole-shape transforms go through OnTransformInteractionChanged, while inner
					// labels and the vector go through OnTransformInternalInteractionChanged.
					item.Control.Changed += new EventHandler<EventArgs<TransformMode, double, double>>(this.OnTransformInteractionChanged);
					item.InternalChanged += new EventHandler<EventArgs<PrintableSingleShape.InternalItemKind, TransformMode, double, double>>(this.OnTransformInternalInteractionChanged);
				}
			}

			// prepare free texts, free images and tables
			this.InitFromData();

			// prepare layout (single shapes, measures knitting specification)
			if (this.FabricPieces != null)
			{
				// prepare access width and height of canvas layer
				double availablePageWidth = this.PageSize.Width - tableWidth - 5;
				// The width left for shapes is the page width minus the table width and a 5 pixel
				// gap. Example: 1000 − 300 − 5 = 695.
				this.CalculateDefaultLayout(availablePageWidth);

				// update data structure
				if (this.printItemsData != null)
				{
					foreach (PrintableSingleShape printableSingleShape in this.printableSingleShapes)
					{
						// Each shape's item Id is derived from its fabric piece key, so a saved
						// layout is found again on the next CreateLayout.
						IPrintItemSingleShape existingNewSingleShape = this.printItemsData.SingleShapeItems.FirstOrDefault(s => s.Id == PrintViewModelViewBase.CreateGuidFromKey16(printableSingleShape.SingleShapeDataViewModel.FabricPieceKey));
						if (existingNewSingleShape != null)
						{
							// A stored item overrides the default layout just computed.
							printableSingleShape.InitFromData(existingNewSingleShape);
						}
						else
						{
							// Otherwise a new, unscalable item captures the computed position,
							// scale and rotation.
							IPrintItemSingleShapeRw newSingleShape = this.printItemsData.CreateNewSingleShape(false);
							newSingleShape.Id = PrintViewModelViewBase.CreateGuidFromKey16(printableSingleShape.SingleShapeDataViewModel.FabricPieceKey);
							newSingleShape.Rotation = printableSingleShape.Control.Rotation;
							newSingleShape.Scaling = printableSingleShape.Control.Scale;
							newSingleShape.Position = new Position<double>(Canvas.GetLeft(printableSingleShape.Control), Canvas.GetTop(printableSingleShape.Control));
							printableSingleShape.SetDataFromCurrent(newSingleShape);
							this.printItemsData.Set(newSingleShape);
						}
					}
				}
			}
		}

		/// <summary>
		/// Resets the modified flag.
		/// </summary>
		internal void ResetModifiedFlag()
		{
			this.IsModified = false;
		}

		#region handled events

		private void OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Records this panel and the click point, relative to the panel, in static shared
			// slots; the Insert methods later place new elements at that point.
			PrintViewModelViewBase.ActiveOutLinesOrderingPanel = (OutlinesOrderingPanel)sender;
			PrintViewModelViewBase.ActiveRightMousePosition = e.GetPosition(PrintViewModelViewBase.ActiveOutLinesOrderingPanel);

			// measurement knit specification
			if (this.PrintMode == PrintMode.MeasurementKnitSpecifications)
			{
				// In MeasurementKnitSpecifications mode, the context menu's insert item is cleared
				// and rebuilt on each right-click. It gets a separator and a restore popup only
				// when at least one single shape is hidden.
				this.insertTableMenuItem.Items.Clear();
				Menu restoreMenu = new Menu();
				foreach (var item in this.printItemsData.SingleShapeItems.Where(s => s.IsHidden))
				{
					if (this.insertTableMenuItem.Items.Count == 0)
					{
						// The separator and popup are added only for the first hidden shape;
						// restoreMenu is shared, so later shapes only add buttons to it.
						this.insertTableMenuItem.Items.Add(new Separator());
						this.insertTableMenuItem.Items.Add(new PopupButton
						{
							Label = TranslationManager.Translation["Printing_HiddenRestore"].ToString(),
							PopupContent = restoreMenu
						});
					}

					// Each hidden item must have a PrintableSingleShape with the same Id, or First
					// throws.
					var printableSingleShape = this.printableSingleShapes.First(s => s.Control.Id == item.Id);
					Button restoreMenuItem = new Button
					{
						Label = printableSingleShape.FabricPieceItem.Name,
						Tag = printableSingleShape
					};
					restoreMenuItem.Click += new EventHandler<ExecuteRoutedEventArgs>(this.OnRestoreMenuItemClick);
					restoreMenu.Items.Add(restoreMenuItem);
				}
			}
		}

		#endregion handled events

		private static class FreeTextHelper
		{
			/// <summary>
			/// Creates RTB element.
			/// </summary>
			/// <param name="text">The text to insert, if null empty one.</param>
			/// <returns>RTB.</returns>
			public static RichTextBoxExtended CreateRichTextBox(string text)
			{
				// Null text becomes a paragraph holding a line feed and a carriage return. The box
				// gets -5 horizontal padding and a transparent border, and its width starts at
				// 100.
				Paragraph p = new Paragraph();
				p.Inlines.Add(text ?? "\n\r");
				FlowDocument document = new FlowDocument(p);
				RichTextBoxExtended richTextBox = new RichTextBoxExtended
				{
					Document = document,
					Padding = new Thickness(-5, 0, -5, 0),
					BorderBrush = Brushes.Transparent,
					Width = 100
				};
				return richTextBox;
			}
		}

		public class GridRange
		{
			private readonly double from;
			private readonly double to;
			/// <summary>
			/// Shape indexes collected through AddShapeIndex, kept in insertion order with no
			/// duplicate check.
			/// </summary>
			private readonly List<int> indexes = new List<int>();

			/// <summary>
			/// The range covers value ± 15 inclusive. Example: 100 gives 85 to 115, so IsInner(115)
			/// is true and IsInner(115.5) is false, and Value returns 100 again.
			/// </summary>
			public GridRange(double value)
			{
				this.from = value - 15;
				this.to = value + 15;
			}

			public double Value => this.from + 15;

			public void AddShapeIndex(int index)
			{
				this.indexes.Add(index);
			}

			public IEnumerable<int> ShapeIndexes => this.indexes;

			public bool IsInner(double value)
			{
				return value >= this.from && value <= this.to;
			}
		}

		private static class FreeImageHelper
		{
			public static Image CreateImage(ImageSource imageSource)
			{
				Image image = new Image
				{
					Source = imageSource
				};

				return image;
			}
		}

		static class TableGridHelper
		{
			/// <summary>
			/// Turns the zero-width filler column into a real column with MinWidth 32, gives it one
			/// cell per real row and a vertical splitter, then appends a new filler. On an empty
			/// grid the first definition is created instead. Example: a grid with 2 real rows gains
			/// 2 cells.
			/// </summary>
			public static void AddColumn(Grid grid, double width, string text = null)
			{
				// change width of element whose width is always 0
				if (grid.ColumnDefinitions.Count == 0)
				{
					grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(width), MinWidth = 32 });
				}
				else
				{
					grid.ColumnDefinitions.Last().Width = new GridLength(width);
					grid.ColumnDefinitions.Last().MinWidth = 32;
				}

				// add new text boxes up to last elements
				for (int i = 0; i < grid.RowDefinitions.Count - 1; i++)
				{
					RichTextBoxExtended richTextBox = CreateTableRichTextBox(text);
					grid.Children.Add(richTextBox);
					// Cells are editable, and splitters enabled, only when edit mode is on at the
					// time they are created.
					richTextBox.IsReadOnly = !OutlinesOrderingPanel.IsEditMode;
					Grid.SetColumn(richTextBox, grid.ColumnDefinitions.Count - 1);
					Grid.SetRow(richTextBox, i);
				}

				// add new grid splitter
				GridSplitter gridSplitter = new GridSplitter
				{
					VerticalAlignment = VerticalAlignment.Stretch,
					HorizontalAlignment = HorizontalAlignment.Right,
					BorderBrush = Brushes.Black,
					Width = 1,
					IsEnabled = OutlinesOrderingPanel.IsEditMode
				};
				grid.Children.Add(gridSplitter);
				Grid.SetColumn(gridSplitter, grid.ColumnDefinitions.Count - 1);
				Grid.SetRow(gridSplitter, 0);
				// A row span of 1000 lets the splitter cover every row and also marks it as
				// vertical for InsertColumn and DeleteColumn.
				Grid.SetRowSpan(gridSplitter, 1000);
				// Z-index 100 keeps splitters above cells and edit bars.
				Panel.SetZIndex(gridSplitter, 100);

				// add last element with width 0 because grid elements can not be expanded
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0) });
			}

			public static void InsertColumn(Grid grid, int beforeIndex, double width, string text = null)
			{
				// Inserts a definition before beforeIndex and shifts every cell and vertical
				// splitter at or beyond it one column right. It then fills the new column with a
				// cell per real row and its own splitter, and the filler stays last. Example:
				// inserting before 1 in a two-column table moves the column 1 cells to column 2.
				grid.ColumnDefinitions.Insert(beforeIndex, new ColumnDefinition { Width = new GridLength(width), MinWidth = 32 });
				foreach (RichTextBoxExtended richTextBox in grid.Children.OfType<RichTextBoxExtended>())
				{
					int row = Grid.GetColumn(richTextBox);
					if (row >= beforeIndex)
					{
						Grid.SetColumn(richTextBox, row + 1);
					}
				}

				foreach (GridSplitter splitter in grid.Children.OfType<GridSplitter>().Where(g => Grid.GetRowSpan(g) == 1000))
				{
					int row = Grid.GetColumn(splitter);
					if (row >= beforeIndex)
					{
						Grid.SetColumn(splitter, row + 1);
					}
				}

				// add new text boxes up to last elements
				for (int i = 0; i < grid.RowDefinitions.Count - 1; i++)
				{
					RichTextBoxExtended richTextBox = CreateTableRichTextBox(text);
					grid.Children.Add(richTextBox);
					richTextBox.IsReadOnly = !OutlinesOrderingPanel.IsEditMode;
					Grid.SetColumn(richTextBox, beforeIndex);
					Grid.SetRow(richTextBox, i);
				}

				// add new grid splitter
				GridSplitter gridSplitter = new GridSplitter
				{
					VerticalAlignment = VerticalAlignment.Stretch,
					HorizontalAlignment = HorizontalAlignment.Right,
					BorderBrush = Brushes.Black,
					Width = 1,
					IsEnabled = OutlinesOrderingPanel.IsEditMode
				};
				grid.Children.Add(gridSplitter);
				Grid.SetColumn(gridSplitter, beforeIndex);
				Grid.SetRow(gridSplitter, 0);
				Grid.SetRowSpan(gridSplitter, 1000);
				Panel.SetZIndex(gridSplitter, 100);
			}

			/// <summary>
			/// Row counterpart of AddColumn: MinHeight 16, one cell per real column, a horizontal
			/// splitter across all columns, then a new zero-height filler row.
			/// </summary>
			public static void AddRow(Grid grid, double height, string text = null)
			{
				// change height of element whose height is always 0
				if (grid.RowDefinitions.Count == 0)
				{
					grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(height), MinHeight = 16 });
				}
				else
				{
					grid.RowDefinitions.Last().Height = new GridLength(height);
					grid.RowDefinitions.Last().MinHeight = 16;
				}

				// add new text boxes up to last elements
				for (int i = 0; i < grid.ColumnDefinitions.Count - 1; i++)
				{
					RichTextBoxExtended richTextBox = CreateTableRichTextBox(text);
					grid.Children.Add(richTextBox);
					richTextBox.IsReadOnly = !OutlinesOrderingPanel.IsEditMode;
					Grid.SetColumn(richTextBox, i);
					Grid.SetRow(richTextBox, grid.RowDefinitions.Count - 1);
				}

				// add new grid splitter
				GridSplitter gridSplitter = new GridSplitter
				{
					HorizontalAlignment = HorizontalAlignment.Stretch,
					VerticalAlignment = VerticalAlignment.Bottom,
					BorderBrush = Brushes.Black,
					Height = 1,
					IsEnabled = OutlinesOrderingPanel.IsEditMode
				};
				grid.Children.Add(gridSplitter);
				Grid.SetRow(gridSplitter, grid.RowDefinitions.Count - 1);
				Grid.SetColumn(gridSplitter, 0);
				// A column span of 1000 marks horizontal splitters for InsertRow and DeleteRow.
				Grid.SetColumnSpan(gridSplitter, 1000);
				Panel.SetZIndex(gridSplitter, 100);

				// add last element with height 0 because grid elements can not be expanded
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0) });
			}

			public static void InsertRow(Grid grid, int beforeIndex, double height, string text = null)
			{
				// Row counterpart of InsertColumn; cells and horizontal splitters at or below
				// beforeIndex move down one row.
				grid.RowDefinitions.Insert(beforeIndex, new RowDefinition { Height = new GridLength(height), MinHeight = 16 });
				foreach (RichTextBoxExtended richTextBox in grid.Children.OfType<RichTextBoxExtended>())
				{
					int row = Grid.GetRow(richTextBox);
					if (row >= beforeIndex)
					{
						Grid.SetRow(richTextBox, row + 1);
					}
				}

				foreach (GridSplitter splitter in grid.Children.OfType<GridSplitter>().Where(g => Grid.GetColumnSpan(g) == 1000))
				{
					int row = Grid.GetRow(splitter);
					if (row >= beforeIndex)
					{
						Grid.SetRow(splitter, row + 1);
					}
				}

				// add new text boxes up to last elements
				for (int i = 0; i < grid.ColumnDefinitions.Count - 1; i++)
				{
					RichTextBoxExtended richTextBox = CreateTableRichTextBox(text);
					grid.Children.Add(richTextBox);
					richTextBox.IsReadOnly = !OutlinesOrderingPanel.IsEditMode;
					Grid.SetColumn(richTextBox, i);
					Grid.SetRow(richTextBox, beforeIndex);
				}

				// add new grid splitter
				GridSplitter gridSplitter = new GridSplitter
				{
					HorizontalAlignment = HorizontalAlignment.Stretch,
					VerticalAlignment = VerticalAlignment.Bottom,
					BorderBrush = Brushes.Black,
					Height = 1,
					IsEnabled = OutlinesOrderingPanel.IsEditMode
				};
				grid.Children.Add(gridSplitter);
				Grid.SetRow(gridSplitter, beforeIndex);
				Grid.SetColumn(gridSplitter, 0);
				Grid.SetColumnSpan(gridSplitter, 1000);
				Panel.SetZIndex(gridSplitter, 100);
			}

			/// <summary>
			/// Removes the row's cells and its horizontal splitter, moves everything below up by
			/// one, then drops the definition. ToList takes snapshots because children are removed
			/// inside the loops.
			/// </summary>
			public static void DeleteRow(Grid grid, int index)
			{
				// remove text boxes and move after elements
				foreach (RichTextBoxExtended richTextBox in grid.Children.OfType<RichTextBoxExtended>().ToList())
				{
					int row = Grid.GetRow(richTextBox);
					if (row == index)
					{
						grid.Children.Remove(richTextBox);
					}
					else if (row > index)
					{
						Grid.SetRow(richTextBox, row - 1);
					}
				}

				// remove grid splitter and move after elements
				foreach (GridSplitter gridSplitter in grid.Children.OfType<GridSplitter>().Where(s => Grid.GetColumnSpan(s) == 1000).ToList())
				{
					int row = Grid.GetRow(gridSplitter);
					if (row == index)
					{
						grid.Children.Remove(gridSplitter);
					}
					else if (row > index)
					{
						Grid.SetRow(gridSplitter, row - 1);
					}
				}

				// remove definition
				grid.RowDefinitions.RemoveAt(index);
			}

			/// <summary>
			/// Column counterpart of DeleteRow, using vertical splitters, which are the ones with a
			/// row span of 1000.
			/// </summary>
			public static void DeleteColumn(Grid grid, int index)
			{
				// remove text boxes and move after elements
				foreach (RichTextBoxExtended richTextBox in grid.Children.OfType<RichTextBoxExtended>().ToList())
				{
					int column = Grid.GetColumn(richTextBox);
					if (column == index)
					{
						grid.Children.Remove(richTextBox);
					}
					else if (column > index)
					{
						Grid.SetColumn(richTextBox, column - 1);
					}
				}

				// remove grid splitter and move after elements
				foreach (GridSplitter gridSplitter in grid.Children.OfType<GridSplitter>().Where(s => Grid.GetRowSpan(s) == 1000).ToList())
				{
					int column = Grid.GetColumn(gridSplitter);
					if (column == index)
					{
						grid.Children.Remove(gridSplitter);
					}
					else if (column > index)
					{
						Grid.SetColumn(gridSplitter, column - 1);
					}
				}

				// remove definition
				grid.ColumnDefinitions.RemoveAt(index);
			}

			/// <summary>
			/// Linear scan for the cell at the given row and column; returns null when none exists.
			/// </summary>
			public static RichTextBoxExtended GetTextBoxExtended(Grid grid, int row, int column)
			{
				foreach (RichTextBoxExtended richTextBox in grid.Children.OfType<RichTextBoxExtended>())
				{
					int x = Grid.GetColumn(richTextBox);
					int y = Grid.GetRow(richTextBox);
					if (x == column && y == row)
					{
						return richTextBox;
					}
				}

				// not found
				return null;
			}

			/// <summary>
			/// Steps right, wrapping to the first column of the next row, and from the last row
			/// back to row 0; the filler definitions are excluded from the counts. Example in a 2×2
			/// table: (0,1) goes to (1,0), and (1,1) goes to (0,0).
			/// </summary>
			public static RichTextBoxExtended GetNextTextBoxExtended(Grid grid, RichTextBoxExtended textBox)
			{
				int row = Grid.GetRow(textBox);
				int column = Grid.GetColumn(textBox);
				int rowCount = grid.RowDefinitions.Count - 1; // last one is not a row
				int columnCount = grid.ColumnDefinitions.Count - 1; // last one is not a column

				column++;
				if (column == columnCount)
				{
					column = 0;
					row++;

					if (row == rowCount)
					{
						row = 0;
					}
				}

				return GetTextBoxExtended(grid, row, column);
			}

			/// <summary>
			/// Steps left, wrapping to the last column of the previous row, and from (0,0) to the
			/// last real cell. Example in a 2×2 table: (1,0) goes to (0,1), and (0,0) goes to
			/// (1,1).
			/// </summary>
			public static RichTextBoxExtended GetPreviousTextBoxExtended(Grid grid, RichTextBoxExtended textBox)
			{
				int row = Grid.GetRow(textBox);
				int column = Grid.GetColumn(textBox);
				int rowCount = grid.RowDefinitions.Count - 1; // last one is not a row
				int columnCount = grid.ColumnDefinitions.Count - 1; // last one is not a column

				if (column == 0)
				{
					column = columnCount;
					if (row == 0)
					{
						row = rowCount;
					}

					row--;
				}

				column--;

				return GetTextBoxExtended(grid, row, column);
			}

			/// <summary>
			/// Table cells drop the fixed width and height (NaN means automatic sizing) and stretch
			/// to fill their grid cell.
			/// </summary>
			private static RichTextBoxExtended CreateTableRichTextBox(string text)
			{
				RichTextBoxExtended richTextBox = FreeTextHelper.CreateRichTextBox(text);
				richTextBox.Width = double.NaN;
				richTextBox.Height = double.NaN;
				richTextBox.HorizontalAlignment = HorizontalAlignment.Stretch;
				richTextBox.VerticalAlignment = VerticalAlignment.Stretch;
				return richTextBox;
			}
		}
	}
}
