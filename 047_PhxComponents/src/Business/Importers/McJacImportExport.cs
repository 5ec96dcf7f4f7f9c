using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.KnittingElements.MCJacquard;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using static Phx.Components.Infrastructure.ApplicationSettings;
using Phx.Components.Native.NativeExtensions;
using Phx.Components.Technic;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Phx.Components.Business.Importers
{
	/// <summary>
	/// Business layer jacquard import/ export logic
	/// </summary>
	internal class McJacImportExport : IMcJacImportExport
	{
		#region methods

		/// <summary>
		/// Scratch buffer for bracket unpacking and packing, shared by ReadJacquardToState and
		/// ExportMcJac; each call overwrites what the previous one left, and the zero byte after
		/// the data marks where a row's content ends.
		/// </summary>
		private readonly sbyte[] outBuffer = new sbyte[JAC_BUFFER_SIZE];
		/// <summary>
		/// Bound on how far outBuffer is scanned when measuring the first unpacked row or
		/// collecting packed output; the scan stops earlier at the first zero byte.
		/// </summary>
		private const int JAC_BUFFER_SIZE = 32768;

		/// <summary>
		/// Reads Jaquardbracket string from jac file
		/// </summary>
		public IStateDataBase ReadJacquardToState(string fileName, Func<int, int, IStateDataBase> createStateAction)
		{
			// The file is read twice: GetJacRowCount first sizes the state, then this loop fills
			// it. init records that the state was created from the first complete row, num counts
			// complete rows so far, count keeps the number of the line that started the current
			// row, outputStr accumulates packed text across continuation lines, and debate is true
			// while a row is still open.
			var init = false;
			IStateDataBase state = null;
			int num = 0;
			int count = 0;
			var outputStr = "";
			var debate = false;
			// nrOfRows must equal the number of complete rows the loop below produces, because row
			// targets are computed as nrOfRows - num; both methods count the same lines, those
			// with at least two space-separated parts whose last part does not start with '$'.
			var nrOfRows = GetJacRowCount(fileName);
			var width = 0;

			using StreamReader reader = new StreamReader(fileName);
			while (true)
			{
				var line = reader.ReadLine();
				if (line == null)
				{
					break;
				}

				var currLine = line.Trim();

				// Blank lines, and lines without any space, are skipped without closing a row that
				// is still open.
				if (currLine.Length == 0)
				{
					continue;
				}

				// Splits on single spaces, so "12 abc" gives two parts and the row number is
				// parts[0]; with three or more parts, as in "x 12 abc", the number is taken from
				// parts[1]. The packed text is always the last part.
				var parts = currLine.Split(' ');
				if (parts.Length < 2)
				{
					continue;
				}

				var startIndex = 1;
				if (parts.Length == 2)
				{
					startIndex = 0;
				}

				// An unparsable row number aborts the whole read with null, even on a continuation
				// line whose number is otherwise ignored.
				if (!int.TryParse(parts[startIndex], out var row))
				{
					return null;
				}

				var jac = parts[parts.Length - 1];

				if (jac.Length == 0)
				{
					return null;
				}

				// Continuation rule: while a row is open, the next line's text must start with
				// '$', which is dropped before appending. A line starting with '$' while no row is
				// open, or a plain line while one is open, makes the read return null.
				if (debate == true)
				{
					if (jac[0] == '$')
					{
						var trimm = jac.Remove(0, 1);
						outputStr += trimm;
					}
					else
					{
						return null;
					}
				}
				else
				{
					if (jac[0] == '$')
					{
						return null;
					}
					else
					{
						// A new row starts here, and its number becomes the jacquard number for
						// the whole joined row; for example, lines "20 abc$" and "21 $def" give
						// one row numbered 20 with the text "abcdef".
						outputStr = jac;
						count = row;
					}
				}

				// A trailing '$' means the row continues on the next line. Replace removes every
				// '$' collected so far, so only packed characters remain before the next part is
				// appended.
				if (outputStr[outputStr.Length - 1] == '$')
				{
					debate = true;
					outputStr = outputStr.Replace("$", "");
					continue;
				}

				debate = false;
				// The unpacker takes signed bytes, so each character is narrowed to sbyte; only
				// characters up to 127 keep their value through this cast.
				var inBuffer = new sbyte[outputStr.Length];

				for (var i = 0; i < outputStr.Length; i++)
				{
					inBuffer[i] = (sbyte)outputStr[i];
				}

				// A nonzero result from unpacking aborts the read with null. On success, outBuffer
				// holds one character per needle followed by a zero byte.
				if (DependencyInjectionFactory.GetInstance<IMcJacBracket>().M3_JDV_klammer_entpacken(inBuffer, outBuffer, outputStr.Length) != 0)
				{
					return null;
				}

				num++;

				// The width comes only from the first complete row: it is the number of bytes
				// before the first zero in outBuffer, at most JAC_BUFFER_SIZE, and later rows are
				// read with this same width. The callback then creates the target state, and undo
				// is switched off while rows are written; the import methods switch it back on.
				if (!init)
				{
					for (var i = 0; i < JAC_BUFFER_SIZE; i++)
					{
						if (outBuffer[i] == 0)
						{
							break;
						}

						width++;
					}

					state = createStateAction(width, nrOfRows);
					state.IsUndoAbility = false;
					init = true;
				}

				// Rows are filled from the bottom up: with 3 rows, the first file row goes to
				// index 2, the second to 1 and the third to 0. ExportMcJac writes from the last
				// index downward and so keeps the file order.
				var rowData = state.GetRowByIndex(nrOfRows - num);
				// Each data kind is taken as a writeable object, changed per needle, and stored
				// back on the row with Set after the loop.
				var writeableControlDataJacquardNumber = rowData.GetOrDefault<IControlDataJacquardNumber>(ControlDataKind.JacquardNumber).GetWriteable();

				writeableControlDataJacquardNumber.SetNumber(count);
				rowData.Set(ControlDataKind.JacquardNumber, writeableControlDataJacquardNumber);

				var writeableNeedleDataSymbolId = rowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
				var writeableNeedleDataColorIndexFront = rowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
				var writeableNeedleDataColorIndexRear = rowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();

				// Clamps the width to the state's needle count so the loop below never indexes
				// past the row; once clamped, the width stays clamped for all remaining rows.
				if (width > state.NrOfNeedles)
				{
					width = state.NrOfNeedles;
				}

				for (var i = 0; i < width; i++)
				{
					var currentCharacter = (char)outBuffer[i];

					// Characters listed in McJacquardSymbolToColorMap.MappingType set the same
					// colour index on front and rear. Any other character leaves both colour
					// entries as they were.
					if (McJacquardSymbolToColorMap.MappingType.ContainsKey(currentCharacter))
					{
						writeableNeedleDataColorIndexFront[i] = McJacquardSymbolToColorMap.MappingType[currentCharacter];
						writeableNeedleDataColorIndexRear[i] = McJacquardSymbolToColorMap.MappingType[currentCharacter];
					}

					// Each character selects a needle symbol, and this table must mirror the one
					// in ExportMcJac for a file that is read and written again to keep its
					// characters. Unknown characters become the empty symbol, the same as '.'.
					switch (currentCharacter)
					{
						//leer
						case '.':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_EmptyKeSymbol;
							break;

						// schlaufe
						case 'A':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_LoopBottom;
							break;

						case 'Y':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_TwoLoopsTopBottomUp;
							break;

						case 'T':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_TwoLoopsSideLeftBottomHighTakeOver;
							break;

						//leeres Oval
						case '*':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_EmptyOval;
							break;

						//Nadel gestrichelt
						case 'I':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_NeedleTransfer;
							break;

						//leerer Kreis
						case '+':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_EmptyCircle;
							break;

						//Schlaufe2
						case 'B':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_LoopBottomDown;
							break;

						case 'G':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_LoopBottomDownNarrow;
							break;

						case 'H':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_LoopBottomDownWide;
							break;

						case 'O':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_TwoLoopsTopBottomDown;
							break;

						case 'W':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_LoopTriangularDown;
							break;

						case 'Z':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_LoopSideBothBendInnerIn;
							break;

						case 'E':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_LoopSideBendLeftIn;
							break;

						case 'K':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_LoopSideRightIn;
							break;

						case 'L':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_LoopSideLeftIn;
							break;

						case 'M':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_LoopSideNarrowIn;
							break;

						case 'P':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_LoopSideBendRightIn;
							break;

						case 'Q':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_LoopSideWideIn;
							break;

						//schlaufe3
						case 'a':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_LoopTop;
							break;

						case 'y':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_TwoLoopsTopBottomIn;
							break;

						case 't':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_TwoLoopsSideLeftBottomHighIn;
							break;

						case 'i':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_NeedleTransferRear;
							break;

						case 'b':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_LoopTopUp;
							break;

						case 'g':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_LoopTopUpNarrow;
							break;

						case 'h':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_LoopTopUpWide;
							break;

						case 'o':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_TwoLoopsTopBottomOut;
							break;

						case 'w':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_LoopTriangular;
							break;

						case 'z':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_LoopSideBothBendInnerOut;
							break;

						case 'e':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_LoopSideBendLeftOut;
							break;

						case 'k':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_LoopSideRightOut;
							break;

						case 'l':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_LoopSideLeftOut;
							break;

						case 'm':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_LoopSideNarrowOut;
							break;

						case 'p':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_LoopSideBendRightOut;
							break;

						case 'q':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_LoopSideWideOut;
							break;

						case '-':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_CircularNeedleFront;
							break;

						case '=':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_TwoCircularNeedlesFrontBack;
							break;

						case 'N':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_LoopUpDownNarrow;
							break;

						case 'S':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_LoopUpDownWide;
							break;

						case 'X':
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_LoopWide;
							break;

						default:
							writeableNeedleDataSymbolId[i] = SymbolId.NeedleState_EmptyKeSymbol;
							break;
					}
				}

				// All three data kinds are written back for every row, even when no character in
				// the row had a colour mapping.
				rowData.Set(NeedleDataKind.SymbolId, writeableNeedleDataSymbolId);
				rowData.Set(NeedleDataKind.ColorIndexFront, writeableNeedleDataColorIndexFront);
				rowData.Set(NeedleDataKind.ColorIndexRear, writeableNeedleDataColorIndexRear);
			}

			reader.Close();

			// Returns null when the file held no complete row, since the state is only created
			// from the first one.
			return state;
		}

		/// <summary>
		/// Counts jacquard rows
		/// </summary>
		private static int GetJacRowCount(string filename)
		{
			// Counts rows the same way ReadJacquardToState will create them: blank lines and lines
			// without a space are skipped, and a line whose last part starts with '$' continues
			// the previous row instead of starting one. For example, "1 ab$", "2 $cd", "3 ef"
			// counts 2. Row numbers are not checked here; the reader does that.
			var nrOfRows = 0;
			using (StreamReader reader = new StreamReader(filename))
			{
				while (true)
				{
					var line = reader.ReadLine();
					if (line == null)
					{
						break;
					}

					var currLine = line.Trim();
					if (currLine.Length == 0)
					{
						continue;
					}

					var parts = currLine.Split(' ');
					if (parts.Length >= 2)
					{
						if (parts[parts.Length - 1][0] != '$')
						{
							nrOfRows++;
						}
					}
				}

				return nrOfRows;
			}
		}

		/// <summary>
		/// Exports jacquard to file
		/// </summary>
		public bool ExportMcJac(IStateDataBase jacquardState, string fileName, bool isUncompressed)
		{
			// Every row is encoded as one character per needle across the full needle count.
			var bufSize = jacquardState.NrOfNeedles;
			var rows = jacquardState.NrOfRows;

			var jacBracket = DependencyInjectionFactory.GetInstance<IMcJacBracket>();
			// cmpJac holds the last line number written so far; starting at -1 lets the first row
			// use number 0 or higher.
			var cmpJac = -1;

			// Packed rows longer than this many characters are split across several lines joined
			// by '$' markers, the format that ReadJacquardToState joins again.
			var maxJacLineLength = 126;

			StreamWriter streamWriter = new StreamWriter(fileName);
			var inBuffer = new char[bufSize + 1];

			// Rows go from the highest index down to 0, the reverse of the bottom-up fill in
			// ReadJacquardToState, so the row at the last index is written first.
			for (var rowIdx = rows - 1; rowIdx >= 0; rowIdx--)
			{
				var row = jacquardState.GetRowByIndex(rowIdx);
				var symbolIds = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
				// A row without a jacquard number yields -1, which the numbering below turns into
				// the next free number.
				var curJac = row.GetOrDefault<IControlDataJacquardNumber>(ControlDataKind.JacquardNumber).GetWriteable().Number ?? -1;

				for (var needleIdx = 0; needleIdx < bufSize; needleIdx++)
				{
					// The JacKeState and NeedleState variants of a symbol give the same character.
					// Any symbol not listed is written as '.', the empty character.
					switch (symbolIds[needleIdx])
					{
						//leer
						case SymbolId.JacKeState_Empty:
						case SymbolId.NeedleState_EmptyKeSymbol:
							inBuffer[needleIdx] = '.';
							break;

						// schlaufe
						case SymbolId.JacKeState_LoopBottom:
						case SymbolId.NeedleState_LoopBottom:
							inBuffer[needleIdx] = 'A';
							break;

						case SymbolId.JacKeState_TwoLoopsTopBottomUp:
						case SymbolId.NeedleState_TwoLoopsTopBottomUp:
							inBuffer[needleIdx] = 'Y';
							break;

						case SymbolId.JacKeState_TwoLoopsSideLeftBottomHighTakeOver:
						case SymbolId.NeedleState_TwoLoopsSideLeftBottomHighTakeOver:
							inBuffer[needleIdx] = 'T';
							break;

						//leeres Oval
						case SymbolId.JacKeState_EmptyOval:
						case SymbolId.NeedleState_EmptyOval:
							inBuffer[needleIdx] = '*';
							break;

						//Nadel gestrichelt
						case SymbolId.JacKeState_NeedleTransfer:
						case SymbolId.NeedleState_NeedleTransfer:
							inBuffer[needleIdx] = 'I';
							break;

						//leerer Kreis
						case SymbolId.JacKeState_EmptyCircle:
						case SymbolId.NeedleState_EmptyCircle:
							inBuffer[needleIdx] = '+';
							break;

						//Schlaufe2
						case SymbolId.JacKeState_LoopBottomDown:
						case SymbolId.NeedleState_LoopBottomDown:
							inBuffer[needleIdx] = 'B';
							break;

						case SymbolId.JacKeState_LoopBottomDownNarrow:
						case SymbolId.NeedleState_LoopBottomDownNarrow:
							inBuffer[needleIdx] = 'G';
							break;

						case SymbolId.JacKeState_LoopBottomDownWide:
						case SymbolId.NeedleState_LoopBottomDownWide:
							inBuffer[needleIdx] = 'H';
							break;

						case SymbolId.JacKeState_TwoLoopsTopBottomDown:
						case SymbolId.NeedleState_TwoLoopsTopBottomDown:
							inBuffer[needleIdx] = 'O';
							break;

						case SymbolId.JacKeState_LoopTriangularDown:
						case SymbolId.NeedleState_LoopTriangularDown:
							inBuffer[needleIdx] = 'W';
							break;

						case SymbolId.JacKeState_LoopSideBothBendInnerIn:
						case SymbolId.NeedleState_LoopSideBothBendInnerIn:
							inBuffer[needleIdx] = 'Z';
							break;

						case SymbolId.JacKeState_LoopSideBendLeftIn:
						case SymbolId.NeedleState_LoopSideBendLeftIn:
							inBuffer[needleIdx] = 'E';
							break;

						case SymbolId.JacKeState_LoopSideRightIn:
						case SymbolId.NeedleState_LoopSideRightIn:
							inBuffer[needleIdx] = 'K';
							break;

						case SymbolId.JacKeState_LoopSideLeftIn:
						case SymbolId.NeedleState_LoopSideLeftIn:
							inBuffer[needleIdx] = 'L';
							break;

						case SymbolId.JacKeState_LoopSideNarrowIn:
						case SymbolId.NeedleState_LoopSideNarrowIn:
							inBuffer[needleIdx] = 'M';
							break;

						case SymbolId.JacKeState_LoopSideBendRightIn:
						case SymbolId.NeedleState_LoopSideBendRightIn:
							inBuffer[needleIdx] = 'P';
							break;

						case SymbolId.JacKeState_LoopSideWideIn:
						case SymbolId.NeedleState_LoopSideWideIn:
							inBuffer[needleIdx] = 'Q';
							break;

						//schlaufe3
						case SymbolId.JacKeState_LoopTop:
						case SymbolId.NeedleState_LoopTop:
							inBuffer[needleIdx] = 'a';
							break;

						case SymbolId.JacKeState_TwoLoopsTopBottomIn:
						case SymbolId.NeedleState_TwoLoopsTopBottomIn:
							inBuffer[needleIdx] = 'y';
							break;

						case SymbolId.JacKeState_TwoLoopsSideLeftBottomHighIn:
						case SymbolId.NeedleState_TwoLoopsSideLeftBottomHighIn:
							inBuffer[needleIdx] = 't';
							break;

						case SymbolId.JacKeState_NeedleTransferRear:
						case SymbolId.NeedleState_NeedleTransferRear:
							inBuffer[needleIdx] = 'i';
							break;

						case SymbolId.JacKeState_LoopTopUp:
						case SymbolId.NeedleState_LoopTopUp:
							inBuffer[needleIdx] = 'b';
							break;

						case SymbolId.JacKeState_LoopTopUpNarrow:
						case SymbolId.NeedleState_LoopTopUpNarrow:
							inBuffer[needleIdx] = 'g';
							break;

						case SymbolId.JacKeState_LoopTopUpWide:
						case SymbolId.NeedleState_LoopTopUpWide:
							inBuffer[needleIdx] = 'h';
							break;

						case SymbolId.JacKeState_TwoLoopsTopBottomOut:
						case SymbolId.NeedleState_TwoLoopsTopBottomOut:
							inBuffer[needleIdx] = 'o';
							break;

						case SymbolId.JacKeState_LoopTriangular:
						case SymbolId.NeedleState_LoopTriangular:
							inBuffer[needleIdx] = 'w';
							break;

						case SymbolId.JacKeState_LoopSideBothBendInnerOut:
						case SymbolId.NeedleState_LoopSideBothBendInnerOut:
							inBuffer[needleIdx] = 'z';
							break;

						case SymbolId.JacKeState_LoopSideBendLeftOut:
						case SymbolId.NeedleState_LoopSideBendLeftOut:
							inBuffer[needleIdx] = 'e';
							break;

						case SymbolId.JacKeState_LoopSideRightOut:
						case SymbolId.NeedleState_LoopSideRightOut:
							inBuffer[needleIdx] = 'k';
							break;

						case SymbolId.JacKeState_LoopSideLeftOut:
						case SymbolId.NeedleState_LoopSideLeftOut:
							inBuffer[needleIdx] = 'l';
							break;

						case SymbolId.JacKeState_LoopSideNarrowOut:
						case SymbolId.NeedleState_LoopSideNarrowOut:
							inBuffer[needleIdx] = 'm';
							break;

						case SymbolId.JacKeState_LoopSideBendRightOut:
						case SymbolId.NeedleState_LoopSideBendRightOut:
							inBuffer[needleIdx] = 'p';
							break;

						case SymbolId.JacKeState_LoopSideWideOut:
						case SymbolId.NeedleState_LoopSideWideOut:
							inBuffer[needleIdx] = 'q';
							break;

						case SymbolId.JacKeState_CircularNeedleFront:
						case SymbolId.NeedleState_CircularNeedleFront:
							inBuffer[needleIdx] = '-';
							break;

						case SymbolId.JacKeState_TwoCircularNeedlesFrontBack:
						case SymbolId.NeedleState_TwoCircularNeedlesFrontBack:
							inBuffer[needleIdx] = '=';
							break;

						case SymbolId.JacKeState_LoopUpDownNarrow:
						case SymbolId.NeedleState_LoopUpDownNarrow:
							inBuffer[needleIdx] = 'N';
							break;

						case SymbolId.JacKeState_LoopUpDownWide:
						case SymbolId.NeedleState_LoopUpDownWide:
							inBuffer[needleIdx] = 'S';
							break;

						case SymbolId.JacKeState_LoopWide:
						case SymbolId.NeedleState_LoopWide:
							inBuffer[needleIdx] = 'X';
							break;

						default:
							inBuffer[needleIdx] = '.';
							break;
					}
				}

				// Packed output: the characters are narrowed to signed bytes for the packer, and
				// the first bufSize bytes of outBuffer are cleared before packing.
				if (!isUncompressed)
				{
					var inManual = new sbyte[bufSize];
					for (var i = 0; i < bufSize; i++)
					{
						inManual[i] = (sbyte)inBuffer[i];
						outBuffer[i] = 0;
					}

					// Packs the row into outBuffer; the loop below collects the packed text up to
					// the first zero byte, which gives curLen.
					jacBracket.M3_JED_klammer_packen_equicon(inManual, outBuffer, bufSize, 0);
					var jacquardStr = "";
					var curLen = 0;

					for (var i = 0; i < JAC_BUFFER_SIZE; i++)
					{
						if (outBuffer[i] == 0)
						{
							break;
						}

						jacquardStr += (char)outBuffer[i];
						curLen++;
					}

					// Row numbers written to the file are kept above cmpJac, the last number
					// written. A row with no number (-1) follows the one before it (0 for the first
					// row).
					if (curJac <= cmpJac)
					{
						curJac = cmpJac + 1;
					}

					// cmpJac advances by the number of extra lines a split row needs, so the next
					// row starts after them. For example, curJac 10 and curLen 300 give 300 / 126
					// = 2 extra lines, so this row uses numbers 10, 11 and 12 and cmpJac becomes
					// 12.
					cmpJac = curJac + (curLen <= maxJacLineLength ? 0 : curLen / maxJacLineLength);

					if (curLen <= maxJacLineLength)
					{
						streamWriter.Write(curJac + " " + jacquardStr + "\n");
					}
					else
					{
						// The row is cut into chunks of 126 characters: the first line ends with
						// '$', middle lines start and end with '$', and the last starts with '$'
						// and holds the rest. For curLen 300 that is three lines of 126, 126 and
						// 48 characters, numbered curJac, curJac+1 and curJac+2.
						var parts = curLen / maxJacLineLength + 1;

						for (var i = 0; i < parts; i++)
						{
							var startIdx = i * maxJacLineLength;
							var validLen = maxJacLineLength;

							if (i == 0)
							{
								var tmp = jacquardStr.Substring(startIdx, validLen);
								streamWriter.Write(curJac++ + " " + tmp + "$\n");
							}
							else if (i == (parts - 1))
							{
								var tmp = jacquardStr.Substring(startIdx);
								streamWriter.Write(curJac++ + " $" + tmp + "\n");
							}
							else
							{
								var tmp = jacquardStr.Substring(startIdx, validLen);
								streamWriter.Write(curJac++ + " $" + tmp + "$\n");
							}
						}
					}
				}
				else
				{
					// Unpacked output writes the plain one-character-per-needle text. With the
					// line limit raised to int.MaxValue, any int bufSize fits, so each row is
					// written on one line. A missing number (-1) is written as 0, and numbers are
					// not forced to rise in this mode.
					maxJacLineLength = int.MaxValue;

					if (bufSize <= maxJacLineLength)
					{
						var jacquardStr = new string(inBuffer, 0, bufSize);
						streamWriter.Write(Math.Max(curJac, 0) + " " + jacquardStr + "\n");
					}
					else
					{
						var parts = bufSize / maxJacLineLength + 1;
						var jacquardStr = new string(inBuffer, 0, bufSize);
						for (var i = 0; i < parts; i++)
						{
							var startIdx = i * maxJacLineLength;
							var validLen = maxJacLineLength;

							if (i == 0)
							{
								var tmp = jacquardStr.Substring(startIdx, validLen);
								streamWriter.Write(curJac++ + " " + tmp + "$\n");
							}
							else if (i == (parts - 1))
							{
								var tmp = jacquardStr.Substring(startIdx);
								streamWriter.Write(curJac++ + " $" + tmp + "\n");
							}
							else
							{
								var tmp = jacquardStr.Substring(startIdx, validLen);
								streamWriter.Write(curJac++ + " $" + tmp + "$\n");
							}
						}
					}
				}
			}

			// Releases the packer's buffers once, after all rows and in both modes, before closing
			// the file. The method returns true whenever it finishes without an exception.
			jacBracket.M3_JED_Free_equicon_buffers();
			streamWriter.Close();

			return true;
		}

		/// <summary>
		/// Imports jacquard to pattern
		/// </summary>
		public IPatternCollection ImportMcJacToPattern(string fileName)
		{
			// A missing file gives null before anything is created or any setting is changed.
			if (!File.Exists(fileName))
			{
				return null;
			}

			IPatternCollection patternCollection = DependencyInjectionFactory.GetInstance<IPatternCollection>();

			//save configuartion to restore it later
			var dateChangeEventConfigurationEnabled = ApplicationConfiguration.IsDataChangeEventEnabled;
			// Data-change events stay off for the whole import, and the saved setting is restored
			// before both the failure return and the success return.
			ApplicationConfiguration.IsDataChangeEventEnabled = false;

			// Machine data is initialised with fixed values before templates are loaded. Both
			// steps happen before the pattern itself is created inside the callback.
			patternCollection.MachineData.Init(255, 8, 8, SetupType.Setup2, false, 0.0, true);
			DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(patternCollection);

			// The callback runs once, when the first row's width is known. It creates the import
			// pattern with that width and the row count, then hands back the design state of the
			// first single pattern of the first order as the state to fill.
			var state = ReadJacquardToState(fileName, (width, height) =>
						{
							patternCollection.CreateImportPattern(width, height);
							return patternCollection.Orders.First().SinglePatterns.First().DesignState;
						});
			if (state == null)
			{
				ApplicationConfiguration.IsDataChangeEventEnabled = dateChangeEventConfigurationEnabled;
				return null;
			}

			// After a successful read, the recorded changes are discarded and undo is switched
			// back on, having been disabled by the reader. ResetModify below clears the project's
			// modified flag.
			state.ResetChanges();
			state.IsUndoAbility = true;
			// The pattern is named after the file without its extension; for example, "sample.jac"
			// becomes "sample".
			patternCollection.MetaData.Name = Path.GetFileNameWithoutExtension(fileName);
			patternCollection.MetaData.FilePath = fileName;
			patternCollection.PatternProject.ResetModify();

			//restore configuration
			ApplicationConfiguration.IsDataChangeEventEnabled = dateChangeEventConfigurationEnabled;
			return patternCollection;
		}

		public IMcJacquardPatternElementData ImportMcJacToPatternElement(string fileName)
		{
			if (!File.Exists(fileName))
			{
				// A missing file gives null before the element is created or any setting is
				// changed.
				return null;
			}

			IMcJacquardPatternElementData jacPatternElement = DependencyInjectionFactory.GetInstance<IMcJacquardPatternElementData>();

			//save configuartion to restore it later
			var dateChangeEventConfigurationEnabled = ApplicationConfiguration.IsDataChangeEventEnabled;
			ApplicationConfiguration.IsDataChangeEventEnabled = false;

			// Templates are loaded into the element before the callback creates its state data
			// with the read width and row count.
			DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(jacPatternElement);

			var state = ReadJacquardToState(fileName, (width, height) =>
						{
							jacPatternElement.CreatePatternElement(width, height);
							return jacPatternElement.StateData;
						});
			if (state == null)
			{
				ApplicationConfiguration.IsDataChangeEventEnabled = dateChangeEventConfigurationEnabled;
				return null;
			}

			// Jacquard start, step and ending settings are derived from the row numbers just read.
			// The element's default and empty needle values are then set to the empty symbol, with
			// colour index 1 front and rear.
			InitJacquardSettings(jacPatternElement);
			jacPatternElement.StateData.DefaultNeedleData.DefaultSymbolIdValue = SymbolId.NeedleState_EmptyKeSymbol;
			jacPatternElement.StateData.DefaultNeedleData.DefaultColorIndexFrontValue = new Key16(1);
			jacPatternElement.StateData.DefaultNeedleData.DefaultColorIndexRearValue = new Key16(1);
			jacPatternElement.StateData.DefaultNeedleData.EmptySymbolIdValue = SymbolId.NeedleState_EmptyKeSymbol;
			jacPatternElement.StateData.DefaultNeedleData.EmptyColorIndexFrontValue = new Key16(1);
			jacPatternElement.StateData.DefaultNeedleData.EmptyColorIndexRearValue = new Key16(1);
			// Same finishing steps as ImportMcJacToPattern: clear recorded changes, re-enable
			// undo, name the element from the file, clear the modified flag and restore the event
			// setting.
			state.ResetChanges();
			state.IsUndoAbility = true;
			jacPatternElement.MetaData.Name = Path.GetFileNameWithoutExtension(fileName);
			jacPatternElement.MetaData.FilePath = fileName;
			jacPatternElement.PatternProject.ResetModify();

			//restore configuration
			ApplicationConfiguration.IsDataChangeEventEnabled = dateChangeEventConfigurationEnabled;
			return jacPatternElement;
		}

		/// <summary>
		/// Initializes Jacquard settings
		/// </summary>
		private static void InitJacquardSettings(IMcJacquardPatternElementData jacPatternElement)
		{
			if (jacPatternElement != null)
			{
				// With no rows nothing is set, and with one row only the start line is set.
				// Reverse turns the row order back into the file order of ReadJacquardToState when
				// Rows runs from index 0 upward; rows without a number count as 0.
				var rows = jacPatternElement.StateData.Rows;
				if (rows.Any())
				{
					var jacquardNumbers = rows.Select(rowData => rowData.GetOrDefault<IControlDataJacquardNumber>(ControlDataKind.JacquardNumber).Number ?? 0).Reverse().ToArray();

					jacPatternElement.JacquardStartLine = (ushort)jacquardNumbers[0];

					if (rows.Count > 1)
					{
						var stepWidth = jacquardNumbers[1] - jacquardNumbers[0];
						if (stepWidth < 1)
						{
							stepWidth = 2;
						}

						jacPatternElement.JacquardStepWidth = (ushort)stepWidth;

						//InsertJac100-Limit
						if ((jacquardNumbers[jacquardNumbers.Length - 1] - jacquardNumbers[jacquardNumbers.Length - 2]) >= 100)
						{
							jacPatternElement.JacquardUseEndingLine = true;
						}

						jacPatternElement.JacquardEndingLine = (ushort)jacquardNumbers[jacquardNumbers.Length - 1];
					}
				}
			}
		}

		#region InsertJacquard

		/// <summary>
		/// Services for the insert members below, taken from DependencyInjectionFactory when the
		/// instance is created.
		/// </summary>
		private readonly IProcessUnitSharedMethods sharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();

		private readonly ILocalizer localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();

		private readonly IKEInsert ik = DependencyInjectionFactory.GetInstance<IKEInsert>();

		/// <summary>
		/// Bit mask of NeedleDataKind values, passed to InsertTo as the data kinds copied from a
		/// module into the target state.
		/// </summary>
		private const NeedleDataKind KEInsertDataKinds = (NeedleDataKind)0x200FFF;

		/// <summary>
		/// Cache of localized module data per symbol. InsertJacKnittingElements fills it and the
		/// cache lasts for the life of the instance, so each symbol is looked up and localized only
		/// once.
		/// </summary>
		private readonly Dictionary<SymbolId, IModuleData> symbolKeDictionary = new Dictionary<SymbolId, IModuleData>();

		/// <summary>
		/// Maps module Guids to needle symbols, and symbolIdDictionary holds the same 40 pairs the
		/// other way round, so a pair added to one belongs in the other as well. Module Guids that
		/// are not listed fall back to the empty symbol in the lookups below.
		/// </summary>
		private readonly Dictionary<System.Guid, SymbolId> idSymbolsDictionary = new Dictionary<System.Guid, SymbolId>
																				 {
																					 { System.Guid.Parse("2A12E6F4-0B18-4103-862A-9ACF4D0C00AA"), SymbolId.NeedleState_EmptyKeSymbol },
																					 { System.Guid.Parse("0F699F89-FE30-4D5C-8120-32CDCE2C4CD0"), SymbolId.NeedleState_LoopBottom },
																					 { System.Guid.Parse("ABD3CB33-6C17-42A9-B267-9293B3882145"), SymbolId.NeedleState_TwoLoopsTopBottomUp },
																					 { System.Guid.Parse("3E59A5BD-98FA-4042-823A-FD571EE451FA"), SymbolId.NeedleState_TwoLoopsSideLeftBottomHighTakeOver },
																					 { System.Guid.Parse("CB10DA9D-A7E2-4298-AA85-4CA98A2649F3"), SymbolId.NeedleState_EmptyOval },
																					 { System.Guid.Parse("E4540B5C-3519-443F-B095-9667871009C0"), SymbolId.NeedleState_NeedleTransfer },
																					 { System.Guid.Parse("AC4FB85E-0892-40DD-99E1-C9D0F04B4F39"), SymbolId.NeedleState_EmptyCircle },
																					 { System.Guid.Parse("1A633ADC-2B33-4DD3-8440-69B885E0612B"), SymbolId.NeedleState_LoopBottomDown },
																					 { System.Guid.Parse("CB920322-074A-4BBD-864A-89BEBC8F5D75"), SymbolId.NeedleState_LoopBottomDownNarrow },
																					 { System.Guid.Parse("D42155B0-42B6-4186-BA60-737FC5D4702A"), SymbolId.NeedleState_LoopBottomDownWide },
																					 { System.Guid.Parse("4B0466B4-6888-4115-BE71-C8082BC0A717"), SymbolId.NeedleState_TwoLoopsTopBottomDown },
																					 { System.Guid.Parse("40EBE6F6-DF71-429A-B623-90914BF431FB"), SymbolId.NeedleState_LoopTriangularDown },
																					 { System.Guid.Parse("55B89BA5-F219-413F-8558-5750B4B5C5C5"), SymbolId.NeedleState_LoopSideBothBendInnerIn },
																					 { System.Guid.Parse("EDF3CC9C-9FF5-4ACD-BEA9-4F8A1D1F49D1"), SymbolId.NeedleState_LoopSideBendLeftIn },
																					 { System.Guid.Parse("2D9FEB72-8B9A-486B-8C73-174AFFAC1982"), SymbolId.NeedleState_LoopSideRightIn },
																					 { System.Guid.Parse("438583B6-DD16-48C8-8DCE-77B761733D09"), SymbolId.NeedleState_LoopSideLeftIn },
																					 { System.Guid.Parse("D66A13BB-21C4-4BE9-A116-D3C61C0126BA"), SymbolId.NeedleState_LoopSideNarrowIn },
																					 { System.Guid.Parse("FE19C9A0-659C-4D53-80CA-182761161043"), SymbolId.NeedleState_LoopSideBendRightIn },
																					 { System.Guid.Parse("4DADCFA4-367A-4DD8-B9C4-016D7900DE0E"), SymbolId.NeedleState_LoopSideWideIn },
																					 { System.Guid.Parse("A93A06F4-81BA-441D-A871-C2A780D56F9E"), SymbolId.NeedleState_LoopTop },
																					 { System.Guid.Parse("01B3DA9A-41F9-4A69-A86B-4F1661FEA8CE"), SymbolId.NeedleState_TwoLoopsTopBottomIn },
																					 { System.Guid.Parse("094E5B7D-25C1-402C-8E04-4D6A6A351B4B"), SymbolId.NeedleState_TwoLoopsSideLeftBottomHighIn },
																					 { System.Guid.Parse("E9E926D5-CB4B-44EC-9C5B-12ED5129DE7C"), SymbolId.NeedleState_NeedleTransferRear },
																					 { System.Guid.Parse("FC7E72FD-C20A-4655-AE64-C0E20B01F8F5"), SymbolId.NeedleState_LoopTopUp },
																					 { System.Guid.Parse("15C69E0B-AF6E-40B9-BBE7-4C6C41984979"), SymbolId.NeedleState_LoopTopUpNarrow },
																					 { System.Guid.Parse("0E3E1D54-A666-4628-9834-8783FC143350"), SymbolId.NeedleState_LoopTopUpWide },
																					 { System.Guid.Parse("71194B09-D967-474C-88AC-51BB4C405620"), SymbolId.NeedleState_TwoLoopsTopBottomOut },
																					 { System.Guid.Parse("24D84758-27E5-4AA8-A9AE-462BF212AC5B"), SymbolId.NeedleState_LoopTriangular },
																					 { System.Guid.Parse("5F892E5E-0689-44D2-AB93-3133B9313446"), SymbolId.NeedleState_LoopSideBothBendInnerOut },
																					 { System.Guid.Parse("2E3DC947-89CE-4D9B-A142-CE1D244F560A"), SymbolId.NeedleState_LoopSideBendLeftOut },
																					 { System.Guid.Parse("884A323F-D531-4BF8-A371-9F3AE88F8133"), SymbolId.NeedleState_LoopSideRightOut },
																					 { System.Guid.Parse("CA6B6E07-75E6-48FC-B2A8-D72F69796310"), SymbolId.NeedleState_LoopSideLeftOut },
																					 { System.Guid.Parse("87ACDFC8-F258-4F61-AB97-F2071CCAF9E3"), SymbolId.NeedleState_LoopSideNarrowOut },
																					 { System.Guid.Parse("33B80527-7461-47B5-B369-28D3A15BE04B"), SymbolId.NeedleState_LoopSideBendRightOut },
																					 { System.Guid.Parse("57D07E84-731B-429D-8F6B-4A030BBFD8EE"), SymbolId.NeedleState_LoopSideWideOut },
																					 { System.Guid.Parse("22E66951-B0A5-4B85-9BF0-FD3C0BA69583"), SymbolId.NeedleState_CircularNeedleFront },
																					 { System.Guid.Parse("435EB92B-F90E-41CD-B584-4F69621AC669"), SymbolId.NeedleState_TwoCircularNeedlesFrontBack },
																					 { System.Guid.Parse("67B051D3-85A9-4509-8E76-5BFAC5FF68D2"), SymbolId.NeedleState_LoopUpDownNarrow },
																					 { System.Guid.Parse("C0D0BD89-F0D5-4F69-A8FA-AC1B9E69DD72"), SymbolId.NeedleState_LoopUpDownWide },
																					 { System.Guid.Parse("D0BDB5DD-4080-4512-BFC5-9B5E5D73AEC8"), SymbolId.NeedleState_LoopWide }
																				 };

		/// <summary>
		/// Maps each needle symbol to the Guid of its module for fetching module data in
		/// InsertJacKnittingElements. Symbols that are not listed get no module of their own and
		/// fall back to the empty symbol's module there.
		/// </summary>
		private readonly Dictionary<SymbolId, System.Guid> symbolIdDictionary = new Dictionary<SymbolId, System.Guid>
																				 {
																						 { SymbolId.NeedleState_EmptyKeSymbol, System.Guid.Parse("2A12E6F4-0B18-4103-862A-9ACF4D0C00AA") },
																						 { SymbolId.NeedleState_LoopBottom, System.Guid.Parse("0F699F89-FE30-4D5C-8120-32CDCE2C4CD0") },
																						 { SymbolId.NeedleState_TwoLoopsTopBottomUp, System.Guid.Parse("ABD3CB33-6C17-42A9-B267-9293B3882145") },
																						 { SymbolId.NeedleState_TwoLoopsSideLeftBottomHighTakeOver, System.Guid.Parse("3E59A5BD-98FA-4042-823A-FD571EE451FA") },
																						 { SymbolId.NeedleState_EmptyOval, System.Guid.Parse("CB10DA9D-A7E2-4298-AA85-4CA98A2649F3") },
																						 { SymbolId.NeedleState_NeedleTransfer, System.Guid.Parse("E4540B5C-3519-443F-B095-9667871009C0") },
																						 { SymbolId.NeedleState_EmptyCircle, System.Guid.Parse("AC4FB85E-0892-40DD-99E1-C9D0F04B4F39") },
																						 { SymbolId.NeedleState_LoopBottomDown, System.Guid.Parse("1A633ADC-2B33-4DD3-8440-69B885E0612B") },
																						 { SymbolId.NeedleState_LoopBottomDownNarrow, System.Guid.Parse("CB920322-074A-4BBD-864A-89BEBC8F5D75") },
																						 { SymbolId.NeedleState_LoopBottomDownWide, System.Guid.Parse("D42155B0-42B6-4186-BA60-737FC5D4702A") },
																						 { SymbolId.NeedleState_TwoLoopsTopBottomDown, System.Guid.Parse("4B0466B4-6888-4115-BE71-C8082BC0A717") },
																						 { SymbolId.NeedleState_LoopTriangularDown, System.Guid.Parse("40EBE6F6-DF71-429A-B623-90914BF431FB") },
																						 { SymbolId.NeedleState_LoopSideBothBendInnerIn, System.Guid.Parse("55B89BA5-F219-413F-8558-5750B4B5C5C5") },
																						 { SymbolId.NeedleState_LoopSideBendLeftIn, System.Guid.Parse("EDF3CC9C-9FF5-4ACD-BEA9-4F8A1D1F49D1") },
																						 { SymbolId.NeedleState_LoopSideRightIn, System.Guid.Parse("2D9FEB72-8B9A-486B-8C73-174AFFAC1982") },
																						 { SymbolId.NeedleState_LoopSideLeftIn, System.Guid.Parse("438583B6-DD16-48C8-8DCE-77B761733D09") },
																						 { SymbolId.NeedleState_LoopSideNarrowIn, System.Guid.Parse("D66A13BB-21C4-4BE9-A116-D3C61C0126BA") },
																						 { SymbolId.NeedleState_LoopSideBendRightIn, System.Guid.Parse("FE19C9A0-659C-4D53-80CA-182761161043") },
																						 { SymbolId.NeedleState_LoopSideWideIn, System.Guid.Parse("4DADCFA4-367A-4DD8-B9C4-016D7900DE0E") },
																						 { SymbolId.NeedleState_LoopTop, System.Guid.Parse("A93A06F4-81BA-441D-A871-C2A780D56F9E") },
																						 { SymbolId.NeedleState_TwoLoopsTopBottomIn, System.Guid.Parse("01B3DA9A-41F9-4A69-A86B-4F1661FEA8CE") },
																						 { SymbolId.NeedleState_TwoLoopsSideLeftBottomHighIn, System.Guid.Parse("094E5B7D-25C1-402C-8E04-4D6A6A351B4B") },
																						 { SymbolId.NeedleState_NeedleTransferRear, System.Guid.Parse("E9E926D5-CB4B-44EC-9C5B-12ED5129DE7C") },
																						 { SymbolId.NeedleState_LoopTopUp, System.Guid.Parse("FC7E72FD-C20A-4655-AE64-C0E20B01F8F5") },
																						 { SymbolId.NeedleState_LoopTopUpNarrow, System.Guid.Parse("15C69E0B-AF6E-40B9-BBE7-4C6C41984979") },
																						 { SymbolId.NeedleState_LoopTopUpWide, System.Guid.Parse("0E3E1D54-A666-4628-9834-8783FC143350") },
																						 { SymbolId.NeedleState_TwoLoopsTopBottomOut, System.Guid.Parse("71194B09-D967-474C-88AC-51BB4C405620") },
																						 { SymbolId.NeedleState_LoopTriangular, System.Guid.Parse("24D84758-27E5-4AA8-A9AE-462BF212AC5B") },
																						 { SymbolId.NeedleState_LoopSideBothBendInnerOut, System.Guid.Parse("5F892E5E-0689-44D2-AB93-3133B9313446") },
																						 { SymbolId.NeedleState_LoopSideBendLeftOut, System.Guid.Parse("2E3DC947-89CE-4D9B-A142-CE1D244F560A") },
																						 { SymbolId.NeedleState_LoopSideRightOut, System.Guid.Parse("884A323F-D531-4BF8-A371-9F3AE88F8133") },
																						 { SymbolId.NeedleState_LoopSideLeftOut, System.Guid.Parse("CA6B6E07-75E6-48FC-B2A8-D72F69796310") },
																						 { SymbolId.NeedleState_LoopSideNarrowOut, System.Guid.Parse("87ACDFC8-F258-4F61-AB97-F2071CCAF9E3") },
																						 { SymbolId.NeedleState_LoopSideBendRightOut, System.Guid.Parse("33B80527-7461-47B5-B369-28D3A15BE04B") },
																						 { SymbolId.NeedleState_LoopSideWideOut, System.Guid.Parse("57D07E84-731B-429D-8F6B-4A030BBFD8EE") },
																						 { SymbolId.NeedleState_CircularNeedleFront, System.Guid.Parse("22E66951-B0A5-4B85-9BF0-FD3C0BA69583") },
																						 { SymbolId.NeedleState_TwoCircularNeedlesFrontBack, System.Guid.Parse("435EB92B-F90E-41CD-B584-4F69621AC669") },
																						 { SymbolId.NeedleState_LoopUpDownNarrow, System.Guid.Parse("67B051D3-85A9-4509-8E76-5BFAC5FF68D2") },
																						 { SymbolId.NeedleState_LoopUpDownWide, System.Guid.Parse("C0D0BD89-F0D5-4F69-A8FA-AC1B9E69DD72") },
																						 { SymbolId.NeedleState_LoopWide, System.Guid.Parse("D0BDB5DD-4080-4512-BFC5-9B5E5D73AEC8") }
																				 };

		/// <summary>
		/// Map from module keys to needle symbols, filled by DetermineKeKeysFromJacModules.
		/// </summary>
		private readonly Dictionary<KeKey16, SymbolId> keJacSymbolIdDictionary = new Dictionary<KeKey16, SymbolId>();

		/// <summary>
		/// Inserts jacquard knitting elements
		/// </summary>
		public void InsertJacKnittingElements(IStateDataBase state)
		{
			// Works in two passes: the first collects and localizes the module for every symbol
			// found in the state, and the second inserts those modules over each run of equal
			// symbols. A null state does nothing.
			if (state == null)
			{
				return;
			}

			foreach (var rowData in state.Rows)
			{
				foreach (var symbolId in rowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable().Occurrences)
				{
					// A symbol is resolved only when it is not yet cached and is listed in
					// symbolIdDictionary. If GetKeDataFromGuid yields no data, nothing is cached
					// and the second pass uses the empty symbol's module instead.
					if (symbolKeDictionary.ContainsKey(symbolId) == false)
					{
						if (symbolIdDictionary.TryGetValue(symbolId, out var guid))
						{
							sharedMethods.GetKeDataFromGuid(guid, out var ked);
							if (ked != null)
							{
								// Localization uses the state's own module collection, and the
								// localized result is what gets cached and later inserted.
								localizer.LocalizeKnittingElement(ked, state.PatternProject.ModuleCollection, out var localized, true);
								symbolKeDictionary.Add(symbolId, localized);
							}
						}
					}
				}
			}

			foreach (var rowData in state.Rows)
			{
				var symbolIdsWriteable = rowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();

				// Walks the row in runs of equal symbols: symbols A A A . . B give runs starting
				// at 0, 3 and 5 with lengths 3, 2 and 1, one insert each. The inner loop always
				// counts at least the start needle, so i always advances.
				for (ushort i = 0; i < state.NrOfNeedles;)
				{
					var id = symbolIdsWriteable[i];
					ushort count = 0;

					for (var j = i; j < state.NrOfNeedles; j++)
					{
						if (id != symbolIdsWriteable[j])
						{
							break;
						}

						count++;
					}

					// A symbol without a cached module uses the empty symbol's module instead. If
					// that is missing too, the run is skipped and keeps its current data.
					if (symbolKeDictionary.TryGetValue(id, out IModuleData ke) == false)
					{
						if (symbolKeDictionary.TryGetValue(SymbolId.NeedleState_EmptyKeSymbol, out ke) == false)
						{
							i += count;
							continue;
						}
					}

					// Technic mode and transparency are switched off on the shared inserter before
					// each insert.
					ik.IsTechnicMode = false;
					ik.UseTransparency = false;

					var sourcePosition = new Position<int>(0, 0);
					var targetPosition = new Position<int>(i, rowData.RowIndex);

					// Copies the module's state data from its origin to the run's first needle in
					// this row. The call passes 1 and the run length as the insert extent, and
					// KEInsertDataKinds as the data to copy.
					ik.InsertTo(ke.StateData, state, sourcePosition, targetPosition, 1, count, KEInsertDataKinds, false, false, EdgingType.Exact, false);
					i += count;
				}
			}
		}

		/// <summary>
		/// Determines from KeKeys Jacquard KeKeys
		/// </summary>
		public void DetermineKeKeysFromJacModules(IStateDataBase state)
		{
			// Builds keJacSymbolIdDictionary from the modules behind every nonzero KeKey in the
			// state, with the empty key mapped to the empty symbol. Dictionary.Add throws on a key
			// already present, so a second call on the same instance fails at this first Add.
			var moduleCollection = state.PatternProject.ModuleCollection;
			keJacSymbolIdDictionary.Add(KeKey16.Empty, SymbolId.NeedleState_EmptyKeSymbol);

			foreach (var rowData in state.Rows)
			{
				var keKeys = rowData.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.ToList();

				foreach (var keKey in keKeys)
				{
					if (keKey.Key != 0)
					{
						var module = moduleCollection.GetRegionizedModule(keKey);
						// Only modules that exist, have a nonzero key and are not yet recorded are
						// added. A module whose Guid is not in idSymbolsDictionary is recorded as
						// the empty symbol.
						if (module != null && module.Key.Key != 0 && !keJacSymbolIdDictionary.ContainsKey(module.Key))
						{
							keJacSymbolIdDictionary.Add(module.Key, idSymbolsDictionary.GetValueOrDefault(module.Id, SymbolId.NeedleState_EmptyKeSymbol));
						}
					}
				}
			}
		}

		/// <summary>
		/// Retrieves symbol ids from KeKeys
		/// </summary>
		public void GetSymbolIdsFromKeKeys(IRowData row, ref SymbolId[] symbolId)
		{
			// Fills symbolId per needle from the row's KeKeys, so the array must have at least
			// NrOfNeedles entries. A null row leaves the array unchanged.
			if (row == null)
			{
				return;
			}

			var state = row.State;
			var moduleCollection = state.PatternProject.ModuleCollection;
			var needleDataKeKey = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);

			for (var needleIndex = 0; needleIndex < state.NrOfNeedles;)
			{
				var keKey = needleDataKeKey[needleIndex];
				var sameNeedles = 0;

				// Counts the run of needles sharing the same key value, so each module is looked
				// up once per run; for example, keys 5, 5, 7 give a run of 2 and then a run of 1.
				for (var sn = needleIndex; (sn < state.NrOfNeedles) && (keKey.Key == needleDataKeKey[sn].Key); sn++)
				{
					sameNeedles++;
				}

				var module = moduleCollection.GetRegionizedModule(keKey);

				// A run whose module is missing or has key 0 becomes the empty symbol. A module
				// whose Guid is in idSymbolsDictionary gives its symbol, and any other module also
				// gives the empty symbol.
				if (module == null || module.Key.Key == 0)
				{
					for (var i = needleIndex; i < needleIndex + sameNeedles && (i < state.NrOfNeedles); i++)
					{
						symbolId[i] = SymbolId.NeedleState_EmptyKeSymbol;
					}
				}
				else if (idSymbolsDictionary.TryGetValue(module.Id, out var value))
				{
					for (var i = needleIndex; i < needleIndex + sameNeedles && (i < state.NrOfNeedles); i++)
					{
						symbolId[i] = value;
					}
				}
				else
				{
					for (var i = needleIndex; i < needleIndex + sameNeedles && (i < state.NrOfNeedles); i++)
					{
						symbolId[i] = SymbolId.NeedleState_EmptyKeSymbol;
					}
				}

				// Every run is at least one needle long, so needleIndex always advances and the
				// loop ends.
				needleIndex += sameNeedles;
			}
		}

		#endregion //*** InsertJacquard ***

		#endregion //*** methods ***
	}
}
