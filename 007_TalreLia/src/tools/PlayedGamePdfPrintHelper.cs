/*
 * Turns a played game into a PDF report and, when asked, prints or opens that report. There are
 * two inputs: the stored move history of a live training page, or a saved game file read as raw
 * text. Both are reduced to one list of PdfRoundLine rows, and the same pipeline then handles
 * them. That pipeline adds definitions for adult-level words, resolves an output path ending in
 * ".pdf", and draws the table and the definitions page by page with SkiaSharp. Pagination state
 * (the current canvas and vertical cursor y) is shared by reference between GeneratePdf and the
 * definition drawing helpers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TalreLia.board;
using TalreLia.dialogs;
using TalreLia.drivengame;
using TalreLia.pages;
using TalreLia.utils;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using SkiaSharp;
using Constants = TalreLia.utils.Constants;
using DateTools = TalreLia.tools.DateTools;
using FileTool = TalreLia.tools.FileTool;

namespace TalreLia.tools
{
	public static class PlayedGamePdfPrintHelper
	{
		/// <summary>
		/// Horizontal placement used by DrawTextInCell; any value other than Left or Right is
		/// centred.
		/// </summary>
		private enum TextAlign
		{
			Left,
			Center,
			Right
		}

		/// <summary>
		/// All sizes are in PDF points. The column widths in GeneratePdf add up to 547, which is
		/// exactly PageWidth minus two margins (595 - 48), so the table fills the space between the
		/// margins.
		/// </summary>
		private const float PageWidth = 595f;
		private const float PageHeight = 842f;
		private const float Margin = 24f;
		private const float TableHeaderHeight = 18f;
		private const float TableRowHeight = 16f;
		/// <summary>
		/// Vertical step for each wrapped or explicit line break in a definition. It is also the
		/// room EnsureLineFits requires before starting a new page.
		/// </summary>
		private const float DefinitionLineHeight = 13f;
		private const float SectionTitleFontSize = 10f;
		private const float DefinitionTitleTopSpacing = 8f;
		private const float DefinitionTitleBottomSpacing = 6f;
		private const float TitleFontSize = 13f;
		private const float TableHeaderFontSize = 9f;
		private const float TableRowFontSize = 8f;
		private const float DefinitionFontSize = 8.5f;

		/// <summary>
		/// Options for one PDF generation. A null GameDateTime makes GeneratePdf fall back to the
		/// first move's round start time, or to the current time when there are no moves.
		/// </summary>
		public sealed class PlayedGamePdfInput
		{
			public IList<StoredMoveResult> Moves { get; set; }
			public int OdsNum { get; set; } = Constants.DefaultUsedOdsVersion;
			public VocLevel VocLevel { get; set; } = VocLevel.ADULT;
			public DateTime? GameDateTime { get; set; } = null;
			public bool IncludeSubTopIfAvailable { get; set; } = true;
			public bool PrintAfterGeneration { get; set; } = true;
			public string OutputPdfFilePath { get; set; } = null;
		}

		/// <summary>
		/// Outcome of a generation. ErrorMessage is null on success. PdfFilePath can still be set
		/// when drawing failed after the path was resolved.
		/// </summary>
		public sealed class PlayedGamePdfResult
		{
			public PlayedGamePdfResult(string pdfFilePath, bool printed, string errorMessage)
			{
				PdfFilePath = pdfFilePath;
				Printed = printed;
				ErrorMessage = errorMessage;
			}

			public string PdfFilePath { get; }
			public bool Printed { get; }
			public string ErrorMessage { get; }
		}

		/// <summary>
		/// One played round as it appears in the report. Cumul is the running total of Points up to
		/// and including this round. IsoTopWords and SubTopWord are empty strings when alternatives
		/// are disabled or unknown.
		/// </summary>
		private sealed class PdfRoundLine
		{
			public int RoundNumber { get; init; }
			public string Tirage { get; init; }
			public string Solution { get; init; }
			public bool IsScrabble { get; init; }
			public string Position { get; init; }
			public int Points { get; init; }
			public int Cumul { get; init; }
			public string IsoTopWords { get; init; }
			public string SubTopWord { get; init; }
			public string BaseWord { get; init; }
		}

		/// <summary>
		/// A definition attached to its round number. DecoratedDefinition may contain the markers
		/// that DrawDefinitionLine interprets.
		/// </summary>
		private sealed class PdfDefinitionLine
		{
			public int RoundNumber { get; init; }
			public string DecoratedDefinition { get; init; }
		}

		/// <summary>
		/// One table row. It pairs a round's tirage with the solution of the previous round, so a
		/// solution is printed one row below its own tirage.
		/// </summary>
		private sealed class PdfDisplayRow
		{
			public string RowNumber { get; init; }
			public string Tirage { get; init; }
			public PdfRoundLine SolvedRound { get; init; }
		}

		/// <summary>
		/// Collects the distinct positions of one iso-top word. The list keeps first-seen order,
		/// and the set rejects duplicates.
		/// </summary>
		private sealed class IsoWordGroup
		{
			public IsoWordGroup(string word)
			{
				Word = word;
			}

			public string Word { get; }
			public List<string> Positions { get; } = new List<string>();
			public HashSet<string> PositionsSet { get; } = new HashSet<string>(StringComparer.Ordinal);
		}

		/// <summary>
		/// One solution parsed from a game-file line. BaseWord is Solution with parentheses
		/// removed, and is used to count placed letters.
		/// </summary>
		private sealed class ParsedGameFileSolution
		{
			public string Solution { get; init; }
			public string Position { get; init; }
			public int Points { get; init; }
			public string BaseWord { get; init; }
		}

		/// <summary>
		/// Builds all eight style and colour combinations once, so each definition character can
		/// pick a paint without creating a new one.
		/// </summary>
		private sealed class DefinitionPaintSet
		{
			public DefinitionPaintSet()
			{
				RegularBlack = CreatePaint(DefinitionFontSize, false, false, SKColors.Black);
				BoldBlack = CreatePaint(DefinitionFontSize, true, false, SKColors.Black);
				ItalicBlack = CreatePaint(DefinitionFontSize, false, true, SKColors.Black);
				BoldItalicBlack = CreatePaint(DefinitionFontSize, true, true, SKColors.Black);
				RegularRed = CreatePaint(DefinitionFontSize, false, false, SKColors.Red);
				BoldRed = CreatePaint(DefinitionFontSize, true, false, SKColors.Red);
				ItalicRed = CreatePaint(DefinitionFontSize, false, true, SKColors.Red);
				BoldItalicRed = CreatePaint(DefinitionFontSize, true, true, SKColors.Red);
			}

			public SKPaint RegularBlack { get; }
			public SKPaint BoldBlack { get; }
			private SKPaint ItalicBlack { get; }
			private SKPaint BoldItalicBlack { get; }
			private SKPaint RegularRed { get; }
			private SKPaint BoldRed { get; }
			private SKPaint ItalicRed { get; }
			private SKPaint BoldItalicRed { get; }

			/// <summary>
			/// The red flag selects the colour family first, then bold and italic pick within it.
			/// For example, Get(true, false, true) returns BoldRed.
			/// </summary>
			public SKPaint Get(bool bold, bool italic, bool red)
			{
				if (red)
				{
					if (bold && italic)
						return BoldItalicRed;
					if (bold)
						return BoldRed;
					if (italic)
						return ItalicRed;
					return RegularRed;
				}

				if (bold && italic)
					return BoldItalicBlack;
				if (bold)
					return BoldBlack;
				if (italic)
					return ItalicBlack;
				return RegularBlack;
			}
		}

        /// <summary>
        /// Builds PDF input from a live training page. The game date comes from the first stored
        /// move's start time.
        /// </summary>
        public static Task<PlayedGamePdfResult> GenerateAndPrintAsync(
			TrainingPage trainingPage,
			string outputPdfFilePath = null,
			bool includeSubTopIfAvailable = true,
			bool printAfterGeneration = true)
		{
			if (trainingPage == null)
			{
				return Task.FromResult(new PlayedGamePdfResult(null, false, "La partie est invalide."));
			}

			List<StoredMoveResult> moves = new List<StoredMoveResult>();
			// The history is untyped, so only entries that really are StoredMoveResult are kept;
			// anything else is silently dropped.
			foreach (object objectMove in trainingPage.StoredMovesHistory)
			{
                if (objectMove is StoredMoveResult move)
                {
                    moves.Add(move);
                }
            }
			
			var input = new PlayedGamePdfInput
			{
				Moves = moves,
				OdsNum = trainingPage.StoredOdsNum,
				VocLevel = trainingPage.StoredVocLevel,
				GameDateTime = GetGameDateTimeFromMoves(moves),
				IncludeSubTopIfAvailable = includeSubTopIfAvailable,
				PrintAfterGeneration = printAfterGeneration,
				OutputPdfFilePath = outputPdfFilePath
			};

			return GenerateAndPrintAsync(input);
		}
		
		/// <summary>
		/// Runs the steps in order: round lines, then definitions, then output path, then drawing,
		/// then the optional print. Only the drawing step is wrapped in a try block, so an
		/// exception from path resolution reaches the caller.
		/// </summary>
		public static async Task<PlayedGamePdfResult> GenerateAndPrintAsync(PlayedGamePdfInput input)
		{
			if (input == null)
			{
				return new PlayedGamePdfResult(null, false, "Les données d'entrée sont invalides.");
			}

			if (input.Moves == null || input.Moves.Count == 0)
			{
				return new PlayedGamePdfResult(null, false, "La partie ne contient aucun coup.");
			}

			// Moves without a best word or hand letters are skipped here. If every move is
			// skipped, the PDF still gets generated, with the title only.
			List<PdfRoundLine> roundLines =
				BuildRoundLines(input.Moves, input.IncludeSubTopIfAvailable);
			List<PdfDefinitionLine> definitionLines =
				await BuildDefinitionLinesAsync(roundLines, input.VocLevel);
			// Resolved only after the definitions are built, so no directory is created when
			// earlier steps throw.
			string outputPdfFilePath = GetOutputPdfFilePath(input.OutputPdfFilePath);
			try
			{
				GeneratePdf(outputPdfFilePath, roundLines, definitionLines, input);
			}
			catch (Exception exception)
			{
				Logger.Log($"Generate played-game PDF error: {exception}");
				return new PlayedGamePdfResult(outputPdfFilePath, false, "Erreur pendant la génération du PDF.");
			}

			bool printed = false;

			// Printed stays false when printing is disabled, and also when printing falls back to
			// merely opening the file.
			if (input.PrintAfterGeneration)
			{
				printed = await TryPrintPdfAsync(outputPdfFilePath);
			}

			return new PlayedGamePdfResult(outputPdfFilePath, printed, null);
		}

		/// <summary>
		/// Builds the report from a saved game file rather than from live moves. Iso-tops and
		/// sub-tops are unavailable, so those columns stay empty. Printing is never attempted, so
		/// Printed is always false.
		/// </summary>
		public static async Task<PlayedGamePdfResult> GenerateFromGameFileAsync(
			string gameFilePath,
			string gameName,
			string outputPdfFilePath = null)
		{
			if (string.IsNullOrWhiteSpace(gameFilePath))
			{
				return new PlayedGamePdfResult(null, false, "Le fichier de partie est invalide.");
			}

			if (!FileTool.DoesFileExist(gameFilePath))
			{
				return new PlayedGamePdfResult(null, false, "Le fichier de partie n'existe pas.");
			}

			// The loaded game is used only for its validity check, ODS number and vocabulary
			// level. The rounds themselves are parsed again from the raw text below.
			DrivenGame drivenGame = FileTool.LoadDrivenGame(gameFilePath, false, false);
			if (drivenGame == null || !drivenGame.IsValid)
			{
				return new PlayedGamePdfResult(null, false, "Le fichier de partie n'a pas pu être chargé.");
			}

			// errorMessage may be null on failure, so a generic message is substituted.
			if (!TryBuildRoundLinesFromGameFile(gameFilePath, out List<PdfRoundLine> roundLines,
				    out string errorMessage))
			{
				return new PlayedGamePdfResult(null, false,
					errorMessage ?? "Le fichier de partie n'a pas pu être converti en PDF.");
			}

			if (roundLines.Count == 0)
			{
				return new PlayedGamePdfResult(null, false, "Aucun coup n'a été trouvé dans le fichier de partie.");
			}

			// Moves is left null, so if no date can be read from the file name or game name,
			// GeneratePdf uses the current time.
			var input = new PlayedGamePdfInput
			{
				OdsNum = drivenGame.OdsNum,
				VocLevel = drivenGame.VocLevel,
				GameDateTime = GetGameDateTimeFromGameFile(gameFilePath, gameName),
				PrintAfterGeneration = false,
				OutputPdfFilePath = outputPdfFilePath
			};

			List<PdfDefinitionLine> definitionLines =
				await BuildDefinitionLinesAsync(roundLines, input.VocLevel);
			string safeOutputPdfFilePath = GetOutputPdfFilePath(input.OutputPdfFilePath);
			try
			{
				GeneratePdf(safeOutputPdfFilePath, roundLines, definitionLines, input);
			}
			catch (Exception exception)
			{
				Logger.Log($"Generate played-game PDF from file error: {exception}");
				return new PlayedGamePdfResult(safeOutputPdfFilePath, false, "Erreur pendant la génération du PDF.");
			}

			return new PlayedGamePdfResult(safeOutputPdfFilePath, false, null);
		}

		/// <summary>
		/// Returns the start time of the first non-null move. A null list, or one that holds only
		/// nulls, yields DateTime.Now.
		/// </summary>
		private static DateTime GetGameDateTimeFromMoves(IList<StoredMoveResult> moves)
		{
			if (moves != null)
			{
				foreach (StoredMoveResult move in moves)
				{
					if (move != null)
					{
						_ = move.RoundStartTime;
						return move.RoundStartTime;
					}
				}
			}

			return DateTime.Now;
		}

		/// <summary>
		/// Resolve the game date/time from the saved file name first, then from the displayed game name.
		/// </summary>
		private static DateTime? GetGameDateTimeFromGameFile(string gameFilePath, string gameName)
		{
			// The file name is tried first with the game-file pattern. The extension is stripped
			// first, so it cannot disturb the date parse.
			string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(gameFilePath);
			if (!string.IsNullOrWhiteSpace(fileNameWithoutExtension))
			{
				DateTime? dateFromFileName =
					DateTools.GetDateFromString(fileNameWithoutExtension, DateTools.GameFileNamePattern);
				if (dateFromFileName != null)
				{
					return dateFromFileName;
				}
			}

			if (!string.IsNullOrWhiteSpace(gameName))
			{
				// The display name is expected as day/month/year, a literal "à", then hours, a
				// literal "h" and minutes. For example, "05/01/2023 à 14h30" would parse to 14:30
				// on that day.
				DateTime? dateFromGameName =
					DateTools.GetDateFromString(gameName, "dd/MM/yyyy à HH'h'mm");
				if (dateFromGameName != null)
				{
					return dateFromGameName;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns a .pdf path whose parent directory exists. With no requested path, it builds one
		/// from the app's temp file name, or from a GUID under the app data "tmp" folder.
		/// </summary>
		private static string GetOutputPdfFilePath(string requestedPath)
		{
			string outputPdfFilePath = requestedPath;
			if (string.IsNullOrWhiteSpace(outputPdfFilePath))
			{
				string basePath = BasePage.FileTool.GetTempFileName(false);

				if (string.IsNullOrWhiteSpace(basePath))
				{
					basePath = Path.Combine(
						FileTool.BaseAppDataSystemFolder,
						"tmp",
						Guid.NewGuid().ToString());
				}

				outputPdfFilePath = basePath + ".pdf";
			}

			// The extension check ignores case. So "report" becomes "report.pdf", "report.PDF" is
			// kept as it is, and "report.txt" becomes "report.txt.pdf".
			if (!Path.GetExtension(outputPdfFilePath).Equals(".pdf", StringComparison.OrdinalIgnoreCase))
			{
				outputPdfFilePath += ".pdf";
			}

			// A bare file name has an empty directory part, and then no directory is created.
			string directoryPath = Path.GetDirectoryName(outputPdfFilePath);
			if (!string.IsNullOrWhiteSpace(directoryPath) && !Directory.Exists(directoryPath))
			{
				Directory.CreateDirectory(directoryPath);
			}

			return outputPdfFilePath;
		}

		/// <summary>
		/// Converts stored moves into round lines with a running total.
		/// </summary>
		private static List<PdfRoundLine> BuildRoundLines(
			IList<StoredMoveResult> moves,
			bool includeSubTopIfAvailable)
		{
			List<PdfRoundLine> roundLines = new List<PdfRoundLine>();
			int cumul = 0;

			for (int index = 0; index < moves.Count; index++)
			{
				StoredMoveResult move = moves[index];
				// Skipped moves add nothing to the total but still use up an index. Round numbers
				// therefore follow each move's position in the list, and gaps can appear.
				if (move?.BestWord == null || move.HandLetters == null)
				{
					continue;
				}

				// Cumul is incremented before the line is built, so each line's total includes its
				// own points. For example, scores of 20 and 35 give totals of 20 and 55.
				cumul += move.BestWord.Points;
				var (isoTopWords, subTopWord) = GetTopAlternatives(move, includeSubTopIfAvailable);

				roundLines.Add(new PdfRoundLine
				{
					RoundNumber = index + 1,
					Tirage = move.GetHandLettersText(false).ToString(),
					Solution = move.BestWord.JokerParenthesisWord,
					IsScrabble = move.BestWord.IsScrabble,
					Position = move.BestWord.PositionString,
					Points = move.BestWord.Points,
					Cumul = cumul,
					IsoTopWords = isoTopWords,
					SubTopWord = subTopWord,
					BaseWord = move.BestWord.Word
				});
			}

			return roundLines;
		}

		/// <summary>
		/// Convert a raw game file into PDF dataset and recompute final scrabble information.
		/// </summary>
		private static bool TryBuildRoundLinesFromGameFile(
			string gameFilePath,
			out List<PdfRoundLine> roundLines,
			out string errorMessage)
		{
			// The out values are set first, so callers always get a non-null list even when
			// parsing fails.
			roundLines = new List<PdfRoundLine>();
			errorMessage = null;

			string fileContent = FileTool.ReadFile(gameFilePath);
			if (string.IsNullOrWhiteSpace(fileContent))
			{
				errorMessage = "Le fichier de partie est vide ou illisible.";
				return false;
			}

			List<string> usedHandLetters = new List<string>();
			List<ParsedGameFileSolution> parsedSolutions = new List<ParsedGameFileSolution>();
			bool finalStateReached = false;
			int nonEmptyLineCount = 0;

			using (StringReader stringReader = new StringReader(fileContent))
			{
				string line;
				// Empty lines are ignored before counting, so the two skipped header lines are the
				// first two lines that are not empty.
				while ((line = stringReader.ReadLine()) != null)
				{
					if (line.Length == 0)
					{
						continue;
					}

					// Skip the first 2 non-empty lines.
					if (nonEmptyLineCount < 2)
					{
						nonEmptyLineCount++;
						continue;
					}

					// After the final-state line, everything else in the file is ignored.
					if (finalStateReached)
					{
						continue;
					}

					if (!TryParseGameFileRoundLine(line, out string tirage, out ParsedGameFileSolution solution,
						    out bool isLastRoundLine, out string lineErrorMessage))
					{
						errorMessage = lineErrorMessage ?? "Le format d'une ligne de coup est invalide.";
						return false;
					}

					if (!string.IsNullOrWhiteSpace(tirage))
					{
						usedHandLetters.Add(tirage);
					}

					if (solution != null)
					{
						parsedSolutions.Add(solution);
					}

					// The tirage on round k+1's line is paired with the solution written on that
					// same line, which belongs to round k. The final-state line supplies the last
					// round's solution.
					finalStateReached = isLastRoundLine;
				}
			}

			// A well-formed file yields N tirages and N solutions: round 1 brings only a tirage,
			// rounds 2..N bring one of each, and the final line brings only a solution. Any
			// mismatch is rejected.
			if (usedHandLetters.Count == 0 || parsedSolutions.Count == 0 || usedHandLetters.Count != parsedSolutions.Count)
			{
				errorMessage = "Le contenu du fichier de partie est incomplet.";
				return false;
			}

			int cumul = 0;
			// Keys have the form "line:col" and are shared across rounds, so each word's scrabble
			// check sees every earlier placement.
			HashSet<string> occupiedSquares = new HashSet<string>(StringComparer.Ordinal);

			for (int index = 0; index < usedHandLetters.Count; index++)
			{
				ParsedGameFileSolution parsedSolution = parsedSolutions[index];
				cumul += parsedSolution.Points;

				// Must run in round order, because the set is updated as each word is placed.
				bool isScrabble =
					ComputeIsScrabbleAndUpdateOccupiedSquares(parsedSolution.BaseWord, parsedSolution.Position, occupiedSquares);

				roundLines.Add(new PdfRoundLine
				{
					RoundNumber = index + 1,
					Tirage = usedHandLetters[index],
					Solution = parsedSolution.Solution,
					IsScrabble = isScrabble,
					Position = parsedSolution.Position,
					Points = parsedSolution.Points,
					Cumul = cumul,
					IsoTopWords = "",
					SubTopWord = "",
					BaseWord = parsedSolution.BaseWord
				});
			}

			return true;
		}

		/// <summary>
		/// Parse one game history line.
		/// First round: "1. tirage"
		/// Rounds 2..N: "2. tirage solution position points"
		/// Final state: "solution position points"
		/// </summary>
		private static bool TryParseGameFileRoundLine(
			string line,
			out string tirage,
			out ParsedGameFileSolution solution,
			out bool isLastRoundLine,
			out string errorMessage)
		{
			// All outputs are reset so that every failure path returns a consistent state.
			tirage = null;
			solution = null;
			isLastRoundLine = false;
			errorMessage = null;

			int roundNumber = 0;
			string remaining;
			// A line with a dot is numbered: the part before the first dot must be an integer, and
			// only the part after it is used. A line without a dot has roundNumber 0 and is
			// treated as the final-state line.
			string[] arroundSplit = line.Split('.');

			if (arroundSplit.Length > 1)
			{
				if (!int.TryParse(arroundSplit[0].Trim(), out roundNumber))
				{
					errorMessage = $"Numéro de coup invalide dans la ligne : {line}";
					return false;
				}

				remaining = arroundSplit[1];
			}
			else
			{
				remaining = arroundSplit[0];
			}

			if (!TryGetNextGroup(remaining.Trim(), out remaining, out string firstGroup))
			{
				errorMessage = $"Format de ligne invalide : {line}";
				return false;
			}

			string firstGroupSolution = null;
			string firstGroupTirage = null;
			
			// On a numbered line the first token is the tirage. On the final line it is already
			// the solution, with any '*' removed.
			if (roundNumber > 0)
				firstGroupTirage = firstGroup;
			else
				firstGroupSolution = CleanupSolutionWord(firstGroup);

			// Round 1 has no preceding solution, so nothing more is parsed. For example, "1.
			// ABCDEFG" yields tirage ABCDEFG and no solution.
			if (roundNumber != 1)
			{
				string position;
				
				if (roundNumber > 0)
				{
					if (!TryGetNextGroup(remaining.Trim(), out remaining, out string secondGroup))
					{
						errorMessage = $"Solution manquante dans la ligne : {line}";
						return false;
					}
	
					firstGroupSolution = CleanupSolutionWord(secondGroup);
				}

				// For example, on "2. ABCDEFG MOT H4 25" the remaining text after the solution is
				// " H4 25". That gives position H4 and 25 points.
				if (!TryParsePositionAndPoints(remaining, out position, out int points))
				{
					errorMessage = $"Position ou points invalides dans la ligne : {line}";
					return false;
				}

				solution = new ParsedGameFileSolution
				{
					Solution = firstGroupSolution,
					Position = position,
					Points = points,
					BaseWord = ExtractBaseWord(firstGroupSolution)
				};
			}

			// Only the final-state line has no tirage, so an empty tirage marks the end of the
			// rounds.
			isLastRoundLine = string.IsNullOrWhiteSpace(firstGroupTirage);
			tirage = firstGroupTirage;

			return true;
		}

		/// <summary>
		/// Takes the run of non-whitespace characters at the start of text. The input is expected
		/// to be trimmed already; a leading space yields an empty group and a false result.
		/// </summary>
		private static bool TryGetNextGroup(string text, out string remaining, out string group)
		{
			remaining = text ?? "";
			group = "";

			while (remaining.Length > 0 && !char.IsWhiteSpace(remaining[0]))
			{
				group += remaining[0];
				remaining = remaining[1..];
			}

			return !string.IsNullOrWhiteSpace(group);
		}

		/// <summary>
		/// The last token is taken as the points, and every earlier token is joined without spaces
		/// into the position. So "H 4 25" gives position "H4" and 25 points.
		/// </summary>
		private static bool TryParsePositionAndPoints(string text, out string position, out int points)
		{
			position = null;
			points = 0;

			if (string.IsNullOrWhiteSpace(text))
			{
				return false;
			}

			string[] split = text.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (split.Length < 2)
			{
				return false;
			}

			if (!int.TryParse(split[^1], out points))
			{
				return false;
			}

			position = string.Join("", split.Take(split.Length - 1));

			return !string.IsNullOrWhiteSpace(position);
		}

		/// <summary>
		/// Strips every '*' from a solution word before it is stored or displayed.
		/// </summary>
		private static string CleanupSolutionWord(string word)
		{
			return (word ?? "").Replace("*", "");
		}

		/// <summary>
		/// Removing the parentheses leaves the plain letters, so the word's length matches the
		/// number of squares it covers.
		/// </summary>
		private static string ExtractBaseWord(string solutionWord)
		{
			if (string.IsNullOrWhiteSpace(solutionWord))
			{
				return "";
			}

			return solutionWord.Replace("(", "").Replace(")", "");
		}

		/// <summary>
		/// Iteratively recompute the scrabble flag using only previous placements and the current word placement.
		/// Newly occupied squares are added so the next words can reuse them.
		/// </summary>
		private static bool ComputeIsScrabbleAndUpdateOccupiedSquares(
			string baseWord,
			string position,
			ISet<string> occupiedSquares)
		{
			// Missing data counts as not a scrabble and leaves the occupied set unchanged.
			if (string.IsNullOrWhiteSpace(baseWord) || string.IsNullOrWhiteSpace(position))
			{
				return false;
			}

			try
			{
				// A position that cannot be parsed throws, which is caught below; the word then
				// counts as not a scrabble and its squares are not recorded.
				SquareMove placement = SquareMove.ParseFromStringPosition(position);
				bool isHorizontal = placement.Direction == DirectionHelper.Direction.HORIZONTAL;
				int reusedExistingLetters = 0;

				// Counting is done before any square is added, so a word never counts its own
				// squares as reused.
				for (int letterIndex = 0; letterIndex < baseWord.Length; letterIndex++)
				{
					int lineIndex = placement.LineIndex + (isHorizontal ? 0 : letterIndex);
					int colIndex = placement.ColIndex + (isHorizontal ? letterIndex : 0);
					string squareKey = $"{lineIndex}:{colIndex}";

					if (occupiedSquares.Contains(squareKey))
					{
						reusedExistingLetters++;
					}
				}

				for (int letterIndex = 0; letterIndex < baseWord.Length; letterIndex++)
				{
					int lineIndex = placement.LineIndex + (isHorizontal ? 0 : letterIndex);
					int colIndex = placement.ColIndex + (isHorizontal ? letterIndex : 0);
					occupiedSquares.Add($"{lineIndex}:{colIndex}");
				}

				// For example, an 8-letter word crossing one earlier letter places 7 new tiles, so
				// it is a scrabble. A 7-letter word using one board letter places 6 tiles, so it
				// is not.
				int placedLetterCount = baseWord.Length - reusedExistingLetters;
				return placedLetterCount >= 7;
			}
			catch (Exception exception)
			{
				Logger.Log($"ComputeIsScrabbleAndUpdateOccupiedSquares error on '{baseWord}' at '{position}' : {exception}");
				return false;
			}
		}

		/// <summary>
		/// Returns the formatted iso-top and first sub-top strings for a move's solution list. Both
		/// are empty when the option is off or there are no solutions.
		/// </summary>
		private static (string isoTopWords, string subTopWord) GetTopAlternatives(
			StoredMoveResult move,
			bool includeSubTopIfAvailable)
		{
			if (!includeSubTopIfAvailable || move?.SolutionsList == null || move.SolutionsList.Count == 0 ||
			    move.BestWord == null)
			{
				return ("", "");
			}

			int topPoints = move.BestWord.Points;
			string topWord = move.BestWord.Word;
			string topPosition = move.BestWord.PositionString;

			string isoTopWords = FormatIsoTops(move.SolutionsList, topPoints, topWord, topPosition);
			string subTopWord = FormatFirstSubTop(move.SolutionsList, topPoints);

			return (isoTopWords, subTopWord);
		}

		/// <summary>
		/// Lists other solutions that score exactly the top points, grouped by word, in
		/// solution-list order. The played word at the played position is excluded. The result
		/// looks like "MOT (H4, 8A), AUTRE (B2)".
		/// </summary>
		private static string FormatIsoTops(
			SolutionsList solutionsList,
			int topPoints,
			string topWord,
			string topPosition)
		{
			List<IsoWordGroup> groups = new List<IsoWordGroup>();
			Dictionary<string, IsoWordGroup> groupsByWord = new Dictionary<string, IsoWordGroup>(StringComparer.Ordinal);
			bool hasMoreIsoWords = false;

			foreach (WeightedSolution weightedSolution in solutionsList)
			{
				NewWord newWord = weightedSolution?.NewWord;
				if (newWord == null || newWord.Points != topPoints)
				{
					continue;
				}

				bool sameWord = string.Equals(newWord.Word, topWord, StringComparison.Ordinal);
				bool samePosition = string.Equals(newWord.PositionString, topPosition, StringComparison.Ordinal);

				// The same word at a different position still counts as an iso-top, and its
				// position is listed.
				if (sameWord && samePosition)
				{
					continue;
				}

				string key = newWord.Word ?? "";

				if (!groupsByWord.TryGetValue(key, out IsoWordGroup group))
				{
					// At most three distinct words are shown. Any fourth new word only sets the
					// flag, but further positions for already-listed words are still collected.
					if (groups.Count >= 3)
					{
						hasMoreIsoWords = true;
						continue;
					}

					group = new IsoWordGroup(key);
					groupsByWord[key] = group;
					groups.Add(group);
				}

				AddPosition(group.Positions, group.PositionsSet, newWord.PositionString);
			}

			if (!groups.Any())
			{
				return "";
			}

			string result = string.Join(
				", ",
				groups.Select(group => $"{group.Word} ({string.Join(", ", group.Positions)})"));

			// The trailing "..." is added only when at least one extra distinct word was left out.
			if (hasMoreIsoWords)
			{
				result += "...";
			}

			return result;
		}

		/// <summary>
		/// Takes the first solution in list order that scores below the top. It then gathers every
		/// position where that same word scores those same points, giving something like "MOT
		/// (H4/8A : 20)".
		/// </summary>
		private static string FormatFirstSubTop(SolutionsList solutionsList, int topPoints)
		{
			NewWord firstSubTop = null;

			// Whether this is the highest-scoring sub-top depends on the order of the solution
			// list, which is not re-sorted here.
			foreach (WeightedSolution weightedSolution in solutionsList)
			{
				NewWord newWord = weightedSolution?.NewWord;
				if (newWord == null || newWord.Points >= topPoints)
				{
					continue;
				}

				firstSubTop = newWord;
				break;
			}

			if (firstSubTop == null)
			{
				return "";
			}

			string word = firstSubTop.Word ?? "";
			int points = firstSubTop.Points;

			List<string> positions = new List<string>();
			HashSet<string> positionsSet = new HashSet<string>(StringComparer.Ordinal);

			foreach (WeightedSolution weightedSolution in solutionsList)
			{
				NewWord newWord = weightedSolution?.NewWord;
				if (newWord == null)
				{
					continue;
				}

				if (!string.Equals(newWord.Word, word, StringComparison.Ordinal) || newWord.Points != points)
				{
					continue;
				}

				AddPosition(positions, positionsSet, newWord.PositionString);
			}

			if (!positions.Any())
			{
				return "";
			}

			return $"{word} ({string.Join("/", positions)} : {points})";
		}

		/// <summary>
		/// Appends a non-blank position only once, keeping the order in which positions were first
		/// seen.
		/// </summary>
		private static void AddPosition(List<string> positions, HashSet<string> positionsSet, string position)
		{
			if (string.IsNullOrWhiteSpace(position))
			{
				return;
			}

			if (positionsSet.Add(position))
			{
				positions.Add(position);
			}
		}

		/// <summary>
		/// The first displayed row shows only the first tirage.
		/// Each solved move is printed one row below its own tirage, next to the following tirage.
		/// </summary>
		private static List<PdfDisplayRow> BuildDisplayRows(IReadOnlyList<PdfRoundLine> roundLines)
		{
			List<PdfDisplayRow> displayRows = new List<PdfDisplayRow>();

			if (roundLines == null || roundLines.Count == 0)
			{
				return displayRows;
			}

			// For rounds 1..N this builds N + 1 rows. Row 1 holds tirage 1 alone, row k holds
			// tirage k beside solution k-1, and a final unnumbered row holds solution N.
			displayRows.Add(new PdfDisplayRow
			{
				RowNumber = roundLines[0].RoundNumber.ToString(),
				Tirage = roundLines[0].Tirage,
				SolvedRound = null
			});

			for (int index = 1; index < roundLines.Count; index++)
			{
				displayRows.Add(new PdfDisplayRow
				{
					RowNumber = roundLines[index].RoundNumber.ToString(),
					Tirage = roundLines[index].Tirage,
					SolvedRound = roundLines[index - 1]
				});
			}

			displayRows.Add(new PdfDisplayRow
			{
				RowNumber = "",
				Tirage = "",
				SolvedRound = roundLines[roundLines.Count - 1]
			});

			return displayRows;
		}

		/// <summary>
		/// Definitions are produced only for adult-level games. Each qualifying round gives at most
		/// one line, in round order.
		/// </summary>
		private static async Task<List<PdfDefinitionLine>> BuildDefinitionLinesAsync(
			IReadOnlyList<PdfRoundLine> roundLines,
			VocLevel vocLevel)
		{
			List<PdfDefinitionLine> definitionLines = new List<PdfDefinitionLine>();

			if (vocLevel != VocLevel.ADULT)
			{
				return definitionLines;
			}

            // Word levels come from the young-vocabulary data, so if it cannot be loaded the
            // report simply has no definitions.
            string errorMessage = await YoungVoc.TryLoadYoungVocFile();
            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
				Logger.Log($"BuildDefinitionLinesAsync warning: {errorMessage}");
				return definitionLines;
            }
				
            foreach (PdfRoundLine roundLine in roundLines)
			{
				// Only words rated teenager or adult get a definition.
				if (string.IsNullOrWhiteSpace(roundLine.BaseWord) || !IsAdoOrAdultVocabularyWord(roundLine.BaseWord))
				{
					continue;
				}

				try
				{
					// Definitions are fetched one round at a time. A failure on one word is
					// logged, and the remaining words continue.
					string decoratedDefinition = await CheckWordDialog.GetDecoratedDefinition(true, roundLine.BaseWord, false);

					if (!string.IsNullOrWhiteSpace(decoratedDefinition))
					{
						definitionLines.Add(new PdfDefinitionLine
						{
							RoundNumber = roundLine.RoundNumber,
							DecoratedDefinition = decoratedDefinition
						});
					}
				}
				catch (Exception exception)
				{
					Logger.Log($"BuildDefinitionLinesAsync error on round {roundLine.RoundNumber}: {exception}");
				}
			}

			return definitionLines;
		}

		/// <summary>
		/// Trims the word and asks the young-vocabulary data for its level. Blank words are
		/// rejected.
		/// </summary>
		private static bool IsAdoOrAdultVocabularyWord(string word)
		{
			string cleanedWord = word?.Trim();
			if (string.IsNullOrWhiteSpace(cleanedWord))
			{
				return false;
			}

			VocLevel wordLevel = YoungVoc.GetWordLevel(cleanedWord);
			return wordLevel == VocLevel.TEENAGER || wordLevel == VocLevel.ADULT;
		}

		private static async Task<bool> TryPrintPdfAsync(string pdfFilePath)
		{
			// On Windows the shell "print" verb sends the PDF to the associated application.
			if (OperatingSystem.IsWindows())
			{
				try
				{
					ProcessStartInfo processStartInfo = new ProcessStartInfo
					{
						FileName = pdfFilePath,
						Verb = "print",
						UseShellExecute = true,
						CreateNoWindow = true
					};

					Process.Start(processStartInfo);
					// Success means only that the process started. Whether a page was actually
					// printed is not tracked.
					return true;
				}
				catch (Exception exception)
				{
					Logger.Log($"TryPrintPdfAsync failed, fallback to open file: {exception}");
				}
			}

			// Reached on other platforms, or after the shell print failed. The file is opened for
			// the user to handle.
			try
			{
				await Microsoft.Maui.ApplicationModel.Launcher.Default.OpenAsync(
					new OpenFileRequest(
						"Partie jouée",
						new ReadOnlyFile(pdfFilePath)));
			}
			catch (Exception exception)
			{
				Logger.Log($"Open generated PDF failed: {exception}");
			}

			// Opening the file is not counted as printing, so the result is false even when the
			// file opened.
			return false;
		}

		/// <summary>
		/// Draws the whole report into a single PDF. That means the title and table header on page
		/// 1, the table rows with a header repeated on each new page, and then the definitions
		/// section.
		/// </summary>
		private static void GeneratePdf(
			string outputPdfFilePath,
			IReadOnlyList<PdfRoundLine> roundLines,
			IReadOnlyList<PdfDefinitionLine> definitionLines,
			PlayedGamePdfInput input)
		{
			// An explicit date wins. Otherwise the first move's start time is used, or the current
			// time when Moves is null.
			DateTime gameDateTime = input.GameDateTime ?? GetGameDateTimeFromMoves(input.Moves);
			string gameDate = DateTools.DateToString(gameDateTime, "dd/MM/yyyy");
			string gameTime = DateTools.DateToString(gameDateTime, "HH:mm");
			string title = $@"Partie TalreLia du {gameDate} à {gameTime} - ODS {input.OdsNum}";

			SKPaint titlePaint = CreatePaint(TitleFontSize, true, false, SKColors.Black);
			SKPaint tableHeaderPaint = CreatePaint(TableHeaderFontSize, true, false, SKColors.Black);
			SKPaint tableRowPaint = CreatePaint(TableRowFontSize, false, false, SKColors.Black);
			SKPaint tableBoldRowPaint = CreatePaint(TableRowFontSize, true, false, SKColors.Black);
			SKPaint borderPaint = new SKPaint
			{
				Color = SKColors.Black,
				StrokeWidth = 0.8f,
				IsAntialias = true,
				Style = SKPaintStyle.Stroke
			};
			SKPaint thickBorderPaint = new SKPaint
			{
				Color = SKColors.Black,
				StrokeWidth = 1.7f,
				IsAntialias = true,
				Style = SKPaintStyle.Stroke
			};
			SKPaint headerFillPaint = new SKPaint
			{
				Color = new SKColor(242, 242, 242),
				IsAntialias = true,
				Style = SKPaintStyle.Fill
			};
			SKPaint sectionTitlePaint = CreatePaint(SectionTitleFontSize, true, false, SKColors.Black);
			DefinitionPaintSet definitionPaintSet = new DefinitionPaintSet();

			using SKDocument document = SKDocument.CreatePdf(outputPdfFilePath);

			SKCanvas canvas = null;
			float y = 0;
			bool firstPage = true;

			// Columns are N°, Tirage, Solution, Ref, Pts, Cum, Iso-tops and Sous-top. Their starts
			// are 24, 42, 107, 177, 202, 227, 257 and 457, and the last column ends at 571.
			float[] columnWidths = new[] { 18f, 65f, 70f, 25f, 25f, 30f, 200f, 114f };
			float[] columnStarts = GetColumnStarts(columnWidths, Margin);

			// Closes the current page if one is open, then opens a new one and resets y to the top
			// margin. It captures canvas, y and firstPage, so callers see the updated values.
			void StartNewPage(bool drawHeader, bool drawTableHeader)
			{
				if (canvas != null)
				{
					document.EndPage();
				}

				canvas = document.BeginPage(PageWidth, PageHeight);
				y = Margin;

				// The title's baseline sits TitleFontSize below the margin, and the table then
				// starts 22 points lower.
				if (drawHeader)
				{
					DrawCenteredText(canvas, title, PageWidth / 2f, y + TitleFontSize, titlePaint);
					y += 22;
				}
				else if (!firstPage)
				{
					// Continuation pages without a title start their content 6 points lower.
					y += 6;
				}

				if (drawTableHeader)
				{
					DrawTableHeader(
						canvas,
						borderPaint,
						thickBorderPaint,
						headerFillPaint,
						tableHeaderPaint,
						y,
						TableHeaderHeight,
						columnStarts,
						columnWidths);
					y += TableHeaderHeight;
				}

				firstPage = false;
			}

			// The first page is the only one that draws the title.
			StartNewPage(true, true);

			List<PdfDisplayRow> displayRows = BuildDisplayRows(roundLines);

			foreach (PdfDisplayRow displayRow in displayRows)
			{
				// A row is drawn only if its bottom stays within the bottom margin (842 - 24 =
				// 818); otherwise a new page with a table header is started.
				if (y + TableRowHeight > PageHeight - Margin)
				{
					StartNewPage(false, true);
				}

				DrawTableRow(
					canvas,
					borderPaint,
					thickBorderPaint,
					tableRowPaint,
					tableBoldRowPaint,
					displayRow,
					y,
					TableRowHeight,
					columnStarts,
					columnWidths);

				y += TableRowHeight;
			}

			if (definitionLines.Any())
			{
				// Makes sure the "Définitions" title fits before it is drawn, so the title is
				// never left at the bottom of a page.
				if (y + DefinitionTitleTopSpacing + SectionTitleFontSize + DefinitionTitleBottomSpacing >
				    PageHeight - Margin)
				{
					StartNewPage(false, false);
				}

				// Always true here, so any page break inside a definition repeats a "(suite)"
				// title.
				bool definitionSectionStarted = true;
				DrawDefinitionTitle(canvas, "Définitions", ref y, sectionTitlePaint);

				foreach (PdfDefinitionLine definitionLine in definitionLines)
				{
					DrawDefinitionLine(
						definitionLine,
						document,
						ref canvas,
						ref y,
						ref definitionSectionStarted,
						sectionTitlePaint,
						definitionPaintSet);

					// Adds a small gap between definitions, on top of the line step that
					// DrawDefinitionLine already applies.
					y += 4f;
				}
			}

			// The last open page, including one replaced inside EnsureLineFits through the ref
			// canvas, is closed before the document itself.
			if (canvas != null)
			{
				document.EndPage();
			}

			document.Close();
		}

		private static void DrawTableHeader(
			SKCanvas canvas,
			SKPaint borderPaint,
			SKPaint thickBorderPaint,
			SKPaint fillPaint,
			SKPaint textPaint,
			float y,
			float height,
			float[] starts,
			float[] widths)
		{
			// The header labels are indexed in step with starts and widths, so all three arrays
			// must keep the same order and length.
			string[] headers = { "N°", "Tirage", "Solution", "Ref", "Pts", "Cum", "Iso-tops", "Sous-top" };

			for (int index = 0; index < headers.Length; index++)
			{
				SKRect rectangle = new SKRect(starts[index], y, starts[index] + widths[index], y + height);
				// The fill is drawn before the border, so the border stays visible on top.
				canvas.DrawRect(rectangle, fillPaint);
				canvas.DrawRect(rectangle, borderPaint);

				DrawTextInCell(canvas, headers[index], textPaint, rectangle, TextAlign.Center);
			}

			// The thick separator is drawn last, over the normal borders, and sets the score
			// columns apart from the alternatives.
			DrawCumulRightSeparator(canvas, thickBorderPaint, starts, y, y + height);
		}

		private static void DrawTableRow(
			SKCanvas canvas,
			SKPaint borderPaint,
			SKPaint thickBorderPaint,
			SKPaint textPaint,
			SKPaint boldTextPaint,
			PdfDisplayRow line,
			float y,
			float height,
			float[] starts,
			float[] widths)
		{
			PdfRoundLine solvedRound = line.SolvedRound;

			// Rows without a solved round (the first row) show empty solution cells.
			string[] values =
			{
				line.RowNumber ?? "",
				line.Tirage,
				solvedRound?.Solution ?? "",
				solvedRound?.Position ?? "",
				solvedRound != null ? solvedRound.Points.ToString() : "",
				solvedRound != null ? solvedRound.Cumul.ToString() : "",
				solvedRound?.IsoTopWords ?? "",
				solvedRound?.SubTopWord ?? ""
			};

			TextAlign[] alignments =
			{
				TextAlign.Center,
				TextAlign.Left,
				TextAlign.Left,
				TextAlign.Center,
				TextAlign.Right,
				TextAlign.Right,
				TextAlign.Left,
				TextAlign.Left
			};

			for (int index = 0; index < values.Length; index++)
			{
				SKRect rectangle = new SKRect(starts[index], y, starts[index] + widths[index], y + height);
				canvas.DrawRect(rectangle, borderPaint);

				// Only the Solution cell of a scrabble round uses the bold paint.
				SKPaint valuePaint =
					index == 2 && solvedRound?.IsScrabble == true
						? boldTextPaint
						: textPaint;

				DrawTextInCell(canvas, values[index], valuePaint, rectangle, alignments[index]);
			}

			DrawCumulRightSeparator(canvas, thickBorderPaint, starts, y, y + height);
		}

		private static void DrawCumulRightSeparator(
			SKCanvas canvas,
			SKPaint separatorPaint,
			float[] starts,
			float topY,
			float bottomY)
		{
			// The guard needs at least seven starts, so that index 6 exists.
			if (starts == null || starts.Length < 7)
			{
				return;
			}

			// Right edge of the Cum column (index 5), i.e. the start of column index 6.
			float separatorX = starts[6];
			canvas.DrawLine(separatorX, topY, separatorX, bottomY, separatorPaint);
		}

		/// <summary>
		/// Moves y down by the top spacing, draws the title on its baseline, then moves y past the
		/// text and the bottom spacing.
		/// </summary>
		private static void DrawDefinitionTitle(
			SKCanvas canvas,
			string title,
			ref float y,
			SKPaint titlePaint)
		{
			y += DefinitionTitleTopSpacing;
			DrawText(canvas, title, Margin, y + titlePaint.TextSize, titlePaint);
			y += titlePaint.TextSize + DefinitionTitleBottomSpacing;
		}

		private static void DrawDefinitionLine(
			PdfDefinitionLine definitionLine,
			SKDocument document,
			ref SKCanvas canvas,
			ref float y,
			ref bool sectionTitleStarted,
			SKPaint sectionTitlePaint,
			DefinitionPaintSet definitionPaintSet)
		{
			float contentStartX = Margin;
			// The content runs from the left margin to the right margin, so a line can reach x =
			// 571 at most.
			float contentWidth = (PageWidth - Margin) - contentStartX;
			SKPaint boldBlackPaint = definitionPaintSet.BoldBlack;

			string roundPrefix = $"{definitionLine.RoundNumber}. ";
			// The prefix is measured in bold so that wrapped lines can line up just after it.
			float roundPrefixWidth = boldBlackPaint.MeasureText(roundPrefix);

			// The check runs before the prefix is drawn, so a definition never begins with a line
			// that sticks out below the margin.
			EnsureLineFits(document, ref canvas, ref y, ref sectionTitleStarted, sectionTitlePaint);

			DrawText(
				canvas,
				roundPrefix,
				contentStartX,
				y + DefinitionFontSize,
				boldBlackPaint);

			float x = contentStartX + roundPrefixWidth;
			// Explicit and automatic line breaks both return to this indent, not to the margin.
			float continuationX = x;

			bool isBold = false;
			bool isItalic = false;
			string text = definitionLine.DecoratedDefinition ?? "";

			for (int index = 0; index < text.Length; index++)
			{
				// "//" switches bold on or off and "&&" switches italic on or off. The
				// two-character marker is consumed and never drawn.
				if (index + 1 < text.Length && text[index] == '/' && text[index + 1] == '/')
				{
					isBold = !isBold;
					index++;
					continue;
				}

				if (index + 1 < text.Length && text[index] == '&' && text[index + 1] == '&')
				{
					isItalic = !isItalic;
					index++;
					continue;
				}

				char character = text[index];

				// '\r' is dropped, so "\r\n" and "\n" behave the same.
				if (character == '\r')
				{
					continue;
				}

				// An explicit newline moves down one line, checks that it fits (possibly starting
				// a new page), and returns to the indent.
				if (character == '\n')
				{
					y += DefinitionLineHeight;
					EnsureLineFits(document, ref canvas, ref y, ref sectionTitleStarted, sectionTitlePaint);
					x = continuationX;
					continue;
				}

				// Every '|' character is itself drawn in red; colour does not persist from one
				// character to the next the way bold and italic do.
				bool isRed = character == '|';
				SKPaint paint = definitionPaintSet.Get(isBold, isItalic, isRed);
				string characterText = character.ToString();
				float characterWidth = paint.MeasureText(characterText);

				// Wrapping is done per character, so a word can be split across lines wherever the
				// margin falls.
				if (x + characterWidth > Margin + contentWidth)
				{
					y += DefinitionLineHeight;
					EnsureLineFits(document, ref canvas, ref y, ref sectionTitleStarted, sectionTitlePaint);
					x = continuationX;
				}

				DrawText(canvas, characterText, x, y + DefinitionFontSize, paint);
				x += characterWidth;
			}

			// Moves y past the definition's last line, so the next definition starts below it.
			y += DefinitionLineHeight;
		}

		/// <summary>
		/// If another definition line would cross the bottom margin (y + 13 &gt; 818), this ends
		/// the page, opens a new one and resets y. The caller's canvas and y are replaced through
		/// the ref parameters.
		/// </summary>
		private static void EnsureLineFits(
			SKDocument document,
			ref SKCanvas canvas,
			ref float y,
			ref bool definitionSectionStarted,
			SKPaint sectionTitlePaint)
		{
			if (y + DefinitionLineHeight <= PageHeight - Margin)
			{
				return;
			}

			document.EndPage();
			canvas = document.BeginPage(PageWidth, PageHeight);
			y = Margin;

			// When the section has started, the new page starts again with a "Définitions (suite)"
			// title.
			if (definitionSectionStarted)
			{
				DrawDefinitionTitle(canvas, "Définitions (suite)", ref y, sectionTitlePaint);
			}
		}

		/// <summary>
		/// Builds running sums from startX. For example, widths 18 and 65 from 24 give starts 24
		/// and 42.
		/// </summary>
		private static float[] GetColumnStarts(IReadOnlyList<float> widths, float startX)
		{
			float[] starts = new float[widths.Count];
			float x = startX;

			for (int index = 0; index < widths.Count; index++)
			{
				starts[index] = x;
				x += widths[index];
			}

			return starts;
		}

		private static void DrawTextInCell(
			SKCanvas canvas,
			string text,
			SKPaint paint,
			SKRect rect,
			TextAlign align)
		{
			// Two points of padding on each side leave rect.Width - 4 for the text.
			string renderedText = FitTextToWidth(text, paint, Math.Max(0, rect.Width - 4));
			// Centres the text vertically using its size. For a 16-point row with 8-point text the
			// baseline sits at top + 11.
			float baselineY = rect.Top + ((rect.Height + paint.TextSize) / 2f) - 1f;
			float x;

			switch (align)
			{
				case TextAlign.Left:
					x = rect.Left + 2;
					break;
				case TextAlign.Right:
					x = rect.Right - 2 - paint.MeasureText(renderedText);
					break;
				default:
					x = rect.Left + ((rect.Width - paint.MeasureText(renderedText)) / 2f);
					break;
			}

			DrawText(canvas, renderedText, x, baselineY, paint);
		}

		/// <summary>
		/// Returns the text unchanged if it fits. Otherwise it drops characters from the end until
		/// the shortened text plus "..." fits, and returns an empty string when not even "..."
		/// fits.
		/// </summary>
		private static string FitTextToWidth(string text, SKPaint paint, float maxWidth)
		{
			if (string.IsNullOrEmpty(text))
			{
				return "";
			}

			if (paint.MeasureText(text) <= maxWidth)
			{
				return text;
			}

			const string suffix = "...";
			if (paint.MeasureText(suffix) >= maxWidth)
			{
				return "";
			}

			// The search starts from the longest candidate, so the first one that fits keeps as
			// many characters as possible.
			for (int length = text.Length; length > 0; length--)
			{
				string candidate = text[..length] + suffix;
				if (paint.MeasureText(candidate) <= maxWidth)
				{
					return candidate;
				}
			}

			return "";
		}

		/// <summary>
		/// Creates an antialiased Arial paint with the requested weight, slant, size and colour.
		/// </summary>
		private static SKPaint CreatePaint(
			float textSize,
			bool isBold,
			bool isItalic,
			SKColor color)
		{
			SKTypeface typeface = SKTypeface.FromFamilyName(
				"Arial",
				isBold ? SKFontStyleWeight.Bold : SKFontStyleWeight.Normal,
				SKFontStyleWidth.Normal,
				isItalic ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright);

			return new SKPaint
			{
				Color = color,
				IsAntialias = true,
				TextSize = textSize,
				Typeface = typeface
			};
		}

		/// <summary>
		/// Draws null text as an empty string, so the canvas call never receives null.
		/// </summary>
		private static void DrawText(SKCanvas canvas, string text, float x, float y, SKPaint paint)
		{
			canvas.DrawText(text ?? "", x, y, paint);
		}

		/// <summary>
		/// Shifts the start left by half the measured width, so the text is centred on centerX.
		/// </summary>
		private static void DrawCenteredText(SKCanvas canvas, string text, float centerX, float baselineY, SKPaint paint)
		{
			float textWidth = paint.MeasureText(text);
			float x = centerX - (textWidth / 2f);
			DrawText(canvas, text, x, baselineY, paint);
		}
	}
}
