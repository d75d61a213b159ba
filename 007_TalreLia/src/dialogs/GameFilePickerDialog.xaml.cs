/*
 * Lets the user browse saved game files under a fixed root folder, pick one to replay, or export
 * one as text or PDF. CurrentFolderPath is the only navigation state: Init sets it to the root,
 * folder buttons and the parent button change it, and each change is followed by DisplayContent,
 * which rebuilds the whole list. Picking a file hands its path to the GameStartDialog given at
 * construction, then closes this dialog. Export goes from AskSaveOrShareTxtOrPdf to
 * ShareOrSaveGameFile, which sends it to one share or save method. Any PDF is built by
 * GeneratePdfFromGameFileWithProgressAsync while a progress dialog is shown.
 */
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.dialogs;

public partial class GameFilePickerDialog : BaseDialogWithTitle
{

    /// <summary>
    /// Folder whose content is listed. It stays unset until Init runs, so DisplayContent must not
    /// be called before Init.
    /// </summary>
    private string CurrentFolderPath { get; set; }

    /// <summary>
    /// Receives the path of the picked game through GameFilePicked before this dialog dismisses
    /// itself.
    /// </summary>
    private readonly GameStartDialog GameStartDialog;

    /// <summary>
    /// Builds the XAML content, keeps the target dialog and adds the desktop-only button. Listing
    /// starts later, in Init, which NewInstance calls after construction.
    /// </summary>
    public GameFilePickerDialog(GameStartDialog gameStartDialog) : base("Rejouer une partie", "game_file_picker_dialog")
    {
        InitializeComponent();
        GameStartDialog = gameStartDialog;
        InitBottomButton();
        SetCancelable(false);
    }

    /// <summary>
    /// The bottom button row is shown only on desktop. Elsewhere the only way to choose a file is
    /// to browse from the root folder.
    /// </summary>
    private void InitBottomButton()
    {
        var isDesktop = PlatformTool.IsDesktop;
        BottomButtonsGridVar.IsVisible = isDesktop;
        if (isDesktop)
        {
            BottomButtonsGridVar.HeightRequest = 40;
            var chooseAnotherGameButton = BaseAskDialog.CreateButton(ChooseAnyFileAction, "Choisir un autre fichier");
            BottomButtonsGridVar.Add((View)chooseAnotherGameButton, column: 0);
        }
    }

    private void ChooseAnyFileAction(object? sender, EventArgs e)
    {
        //On met dans un thread parce que sinon ça fait un bug sur android
        _ = Task.Run(async () =>
        {
            // A blank result, such as a cancelled picker, or a path that no longer exists is
            // silently ignored. A valid path is passed back to the UI thread, because PickGameFile
            // calls into the other dialog and dismisses this one.
            var filePath = await PlatformDependant.OpenFilePicker("Ouvrir une partie", "txt");

            if (!string.IsNullOrWhiteSpace(filePath) && FileTool.DoesFileExist(filePath)) PlatformDependant.RunOnUiThread(() => PickGameFile(filePath));
        });
    }

    /// <summary>
    /// Init fills the list from the root folder before AdjustSize runs, so the size is computed
    /// with the content already in place.
    /// </summary>
    public static GameFilePickerDialog NewInstance(BasePage? basePage, GameStartDialog gameStartDialog)
    {
        var instance = new GameFilePickerDialog(gameStartDialog);
        instance.Init();
        instance.AdjustSize();
        return instance;
    }

    /// <summary>
    /// Navigation always restarts at the root folder whenever Init runs.
    /// </summary>
    protected override void Init(BasePage? basePage = null)
    {
        base.Init(basePage);
        CurrentFolderPath = BaseFolderPath;
        DisplayContent();
    }

    private void DisplayContent()
    {
        // The parent button is disabled only when the current path equals the root path string
        // exactly. That is what stops navigation from going above the root.
        ParentFolderButtonVar.IsButtonEnabled = !CurrentFolderPath.Equals(BaseFolderPath);
        FoldersAndFilesLayoutVar.Clear();

        // Both lists hold only direct children and come back already sorted: folders newest month
        // first, files newest game first.
        ListFilesOrFolders(CurrentFolderPath, out var filesList, out var foldersList);


        if (filesList.Any() || foldersList.Any())
        {
            // Folders are added before files. Each file row is a two-column grid: a select button
            // filling the remaining width, then a 40-wide export button.
            foreach (var folderPath in foldersList)
            {
                var selectFolderButton = CreateFolderOrFileButton(folderPath, true);
                FoldersAndFilesLayoutVar.Add(selectFolderButton);
            }

            foreach (var filePath in filesList)
            {
                var selectFileButton = CreateFolderOrFileButton(filePath, false);
                var exportFileButton = ExportFileButton(filePath);
                var grid = new Grid
                {
                    ColumnDefinitions = new()
                    {
                        new(GridLength.Star),
                        new() { Width = 40 }
                    },
                    ColumnSpacing = 10
                };
                grid.Add((View)selectFileButton, 0);
                grid.Add((View)exportFileButton, 1);
                FoldersAndFilesLayoutVar.Add(grid);
            }
        }
        else
        {
            // An empty folder shows a single label in place of buttons, so the list is never left
            // blank.
            var emptyLabel = CreateEmptyLabel();
            FoldersAndFilesLayoutVar.Add(emptyLabel);
        }
    }

    /// <summary>
    /// Builds a row button with an icon and a display name. The click handler keeps
    /// folderOrFilePath, so a folder click navigates into that folder and redraws, while a file
    /// click picks the file for replay.
    /// </summary>
    private SimpleGridButton CreateFolderOrFileButton(string folderOrFilePath, bool isFolder)
    {
        // DirectoryInfo.Name returns the last path segment for files too, so a file keeps its
        // extension here; AdjustFileOrFolderName removes ".txt" only while parsing the date.
        var folderOrFileName = new DirectoryInfo(folderOrFilePath).Name;
        var adjustedFileOrFolderName = AdjustFileOrFolderName(folderOrFileName, isFolder);

        var imageFile = new CustomImage()
        {
            ImageSourceName = isFolder ? "folder_icon" : "play_icon",
            Scale = 0.5F
        };
        var textLabel = new CustomRegularLabel()
        {
            TextColor = Colors.defaultTextColor,
            FontSize = GetMessageFontSize(),
            Text = adjustedFileOrFolderName,
            VerticalTextAlignment = TextAlignment.Center,
        };

        var innerGrid = new Grid
        {
            ColumnDefinitions = new()
            {
                new() { Width = 40 },
                new() { Width = GridLength.Auto },
            },
            ColumnSpacing = 10,
        };
        innerGrid.Add(imageFile, 0);
        innerGrid.Add(textLabel, 1);
        var folderOrFileButton = new SimpleGridButton()
        {
            HeightRequest = 40,
            Children = { innerGrid },
        };
        folderOrFileButton.Clicked += (_, _) =>
        {
            if (isFolder)
            {
                CurrentFolderPath = folderOrFilePath;
                DisplayContent();
            }
            else
            {
                PickGameFile(folderOrFilePath);
            }
        };
        return folderOrFileButton;
    }

    /// <summary>
    /// Builds the 40 by 40 export button of a file row. The display name computed here is passed as
    /// the game name to the export dialog and then on to PDF generation.
    /// </summary>
    private static SimpleGridButton ExportFileButton(string filePath)
    {
        var fileName = new DirectoryInfo(filePath).Name;
        var adjustedFileOrFolderName = AdjustFileOrFolderName(fileName, false);

        var imageFile = new CustomImage
        {
            ImageSourceName = "export_game_results_icon",
            Scale = 0.5F
        };
        var textLabel = new CustomRegularLabel
        {
            TextColor = Colors.defaultTextColor,
            FontSize = GetMessageFontSize(),
            Text = adjustedFileOrFolderName,
            VerticalTextAlignment = TextAlignment.Center,
        };

        var innerGrid = new Grid
        {
            ColumnDefinitions = new()
            {
                new() { Width = 40 },
                new() { Width = 40 },
            },
            ColumnSpacing = 10
        };
        innerGrid.Add(imageFile, 0);
        innerGrid.Add(textLabel, 1);
        var exportGameButton = new SimpleGridButton()
        {
            HeightRequest = 40,
            WidthRequest = 40,
            Children = { innerGrid },
        };
        exportGameButton.Clicked += (_, _) =>
        {
            AskSaveOrShareTxtOrPdf(filePath, adjustedFileOrFolderName);
        };

        return exportGameButton;
    }



    /// <summary>
    /// Which choices are offered depends on the platform. Mobile asks whether to share the game as
    /// text or as PDF. Desktop only offers to save a PDF and warns that iso-tops and sub-tops are
    /// left out of it. Each button calls ShareOrSaveGameFile with a fixed mode and file type.
    /// </summary>
    private static void AskSaveOrShareTxtOrPdf(string filePath, string adjustedFileOrFolderName)
    {
        BaseAskDialog? dialog;
        if (PlatformTool.IsMobile)
        {
            dialog = SimpleAskDialog.NewInstance(BasePage, "Voulez-vous partager la partie en fichier texte (jouable dans TalreLia) ou en PDF ?", "export_game_type_dialog");
            dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Texte", () => ShareOrSaveGameFile(filePath, adjustedFileOrFolderName, ShareOrSave.SHARE, GameFileType.TEXT), false);
            dialog.SetButton(BaseAskDialog.ButtonType.NEUTRAL, "PDF", () => ShareOrSaveGameFile(filePath, adjustedFileOrFolderName, ShareOrSave.SHARE, GameFileType.PDF), false);
        }
        else
        {
            dialog = SimpleAskDialog.NewInstance(BasePage, "Voulez-vous enregistrer la partie en PDF ?" + "\n\n//Attention//, les iso-tops et sous-tops n'apparaîtront pas dans le fichier PDF." +
                                                           "\nPour qu'ils apparaissent, rejouez la partie puis exportez-la depuis le menu, une fois la partie terminée.", "export_game_as_pdf_dialog");
            dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Annuler", null, false);
            dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Enregistrer", () => ShareOrSaveGameFile(filePath, adjustedFileOrFolderName, ShareOrSave.SAVE, GameFileType.PDF), false);
        }
        BasePage.ShowDialog(dialog);
    }

    /// <summary>
    /// Combined with GameFileType, selects one of the four export methods in ShareOrSaveGameFile.
    /// </summary>
    public enum ShareOrSave
    {
        SHARE,
        SAVE
    }

    public enum GameFileType
    {
        TEXT,
        PDF
    }

    /// <summary>
    /// Being async void, this method must catch its own exceptions, because nothing awaits it;
    /// failures from the four export methods are logged and shown as an error dialog. Each handled
    /// combination returns after its await. Only an enum value outside the declared members falls
    /// through both switches to the unsupported-type dialog.
    /// </summary>
    private static async void ShareOrSaveGameFile(string filePath, string gameName, ShareOrSave shareOrSave, GameFileType fileType)
    {
        try
        {
            switch (shareOrSave)
            {
                case ShareOrSave.SHARE:
                    switch (fileType)
                    {
                        case GameFileType.TEXT:
                            await ShareTextGameFileAsync(filePath, gameName);
                            return;
                        case GameFileType.PDF:
                            await SharePdfGameFileAsync(filePath, gameName);
                            return;
                    }
                    break;

                case ShareOrSave.SAVE:
                    switch (fileType)
                    {
                        case GameFileType.TEXT:
                            await SaveTextGameFileAsync(filePath);
                            return;
                        case GameFileType.PDF:
                            await SavePdfGameFileAsync(filePath, gameName);
                            return;
                    }
                    break;
            }

            BasePage.ShowDialog(BaseOkDialog.NewInstance(BasePage, "Erreur", "Type d'export non pris en charge.", "game_file_export_error_dialog"));
        }
        catch (Exception e)
        {
            Logger.Log("ShareOrSaveGameFile error: " + e);
            BasePage.ShowDialog(BaseOkDialog.NewInstance(BasePage, "Erreur", "Un problème est survenu pendant l'export.", "game_file_export_error_dialog"));
        }
    }

    /// <summary>
    /// Asks for a destination named after the stored file. A blank answer means the user cancelled,
    /// and the method returns without a message.
    /// </summary>
    private static async Task SaveTextGameFileAsync(string filePath)
    {
        var chosenFilePath = await PlatformDependant.ChooseFilePath("Partie TalreLia - " + Path.GetFileNameWithoutExtension(filePath), "txt");
        if (string.IsNullOrWhiteSpace(chosenFilePath)) return;

        try
        {
            // File.Copy onto its own source fails, so when the chosen path is the stored file
            // (compared case-insensitively) only the success toast is shown.
            if (!string.Equals(filePath, chosenFilePath, StringComparison.OrdinalIgnoreCase))
                File.Copy(filePath, chosenFilePath, true);

            BasePage.ShowToast("Le fichier texte a bien été enregistré");
        }
        catch (Exception e)
        {
            Logger.Log("SaveTextGameFileAsync error: " + e);
            BasePage.ShowDialog(BaseOkDialog.NewInstance(BasePage, "Erreur", "Le fichier texte n'a pas pu être enregistré.", "game_file_export_error_dialog"));
        }
    }

    private static async Task ShareTextGameFileAsync(string filePath, string gameName)
    {
        try
        {
            // The copy goes to a temp folder under a readable name, so the shared file is called
            // "Partie TalreLia - ..." rather than by its stored name. A folder under app data is
            // used when the system gives no temp path.
            var tempDirectory = Path.GetTempPath();
            if (string.IsNullOrWhiteSpace(tempDirectory))
                tempDirectory = Path.Combine(FileTool.BaseAppDataSystemFolder, "tmp");

            // CreateDirectory is skipped when the folder exists. This matters mainly for the
            // app-data fallback, which may not exist yet.
            if (!Directory.Exists(tempDirectory))
                Directory.CreateDirectory(tempDirectory);

            var sharedFileName = "Partie TalreLia - " + Path.GetFileNameWithoutExtension(filePath) + ".txt";
            var sharedFilePath = Path.Combine(tempDirectory, sharedFileName);

            // Same self-copy guard as in SaveTextGameFileAsync. An earlier copy with the same name
            // is overwritten.
            if (!string.Equals(filePath, sharedFilePath, StringComparison.OrdinalIgnoreCase))
                File.Copy(filePath, sharedFilePath, true);

            var request = new Microsoft.Maui.ApplicationModel.DataTransfer.ShareFileRequest
            {
                Title = "Partager la partie texte",
                File = new Microsoft.Maui.ApplicationModel.DataTransfer.ShareFile(sharedFilePath)
            };

            await Microsoft.Maui.ApplicationModel.DataTransfer.Share.Default.RequestAsync(request);
        }
        catch (Exception e)
        {
            Logger.Log("ShareTextGameFileAsync error: " + e);
            BasePage.ShowDialog(BaseOkDialog.NewInstance(BasePage, "Erreur", "La partie texte n'a pas pu être partagée.", "game_file_export_error_dialog"));
        }
    }

    /// <summary>
    /// The chosen path is passed to the generator as the output path. The path later opened is the
    /// PdfFilePath the generator returns, not the chosen one.
    /// </summary>
    private static async Task SavePdfGameFileAsync(string filePath, string gameName)
    {
        var chosenFilePath = await PlatformDependant.ChooseFilePath("Partie TalreLia - " + Path.GetFileNameWithoutExtension(filePath), "pdf");
        if (string.IsNullOrWhiteSpace(chosenFilePath)) return;

        var pdfResult = await GeneratePdfFromGameFileWithProgressAsync(filePath, gameName, chosenFilePath);

        // A null result and a non-blank ErrorMessage are both treated as failure. The helper's
        // message is shown when there is one, otherwise a generic message.
        if (pdfResult == null || !string.IsNullOrWhiteSpace(pdfResult.ErrorMessage))
        {
            BasePage.ShowDialog(BaseOkDialog.NewInstance(BasePage, "Erreur", pdfResult?.ErrorMessage ?? "Le PDF n'a pas pu être généré.", "game_file_export_error_dialog"));
            return;
        }

        BasePage.ShowToast("Le PDF a bien été enregistré");

        // Only desktop opens the saved PDF afterwards. An open failure only gives a toast, because
        // the file is already saved.
        if (PlatformTool.IsDesktop)
        {
            try
            {
                await Microsoft.Maui.ApplicationModel.Launcher.Default.OpenAsync(new Microsoft.Maui.ApplicationModel.OpenFileRequest("Partie jouée", new Microsoft.Maui.Storage.ReadOnlyFile(pdfResult.PdfFilePath)));
            }
            catch (Exception e)
            {
                Logger.Log("SavePdfGameFileAsync open PDF failed: " + e);
                BasePage.ShowToast("Le PDF a été enregistré, mais n'a pas pu être ouvert.");
            }
        }
    }

    private static async Task SharePdfGameFileAsync(string filePath, string gameName)
    {
        // No output path is given, so the helper decides where the PDF is written. The share
        // request then uses the PdfFilePath it returns.
        var pdfResult = await GeneratePdfFromGameFileWithProgressAsync(filePath, gameName);

        if (pdfResult == null || !string.IsNullOrWhiteSpace(pdfResult.ErrorMessage))
        {
            BasePage.ShowDialog(BaseOkDialog.NewInstance(BasePage, "Erreur", pdfResult?.ErrorMessage ?? "Le PDF n'a pas pu être généré.", "game_file_export_error_dialog"));
            return;
        }

        try
        {
            var request = new Microsoft.Maui.ApplicationModel.DataTransfer.ShareFileRequest
            {
                Title = "Partager la partie PDF",
                File = new Microsoft.Maui.ApplicationModel.DataTransfer.ShareFile(pdfResult.PdfFilePath)
            };

            await Microsoft.Maui.ApplicationModel.DataTransfer.Share.Default.RequestAsync(request);
        }
        catch (Exception e)
        {
            Logger.Log("SharePdfGameFileAsync error: " + e);
            BasePage.ShowDialog(BaseOkDialog.NewInstance(BasePage, "Erreur", "Le PDF n'a pas pu être partagé.", "game_file_export_error_dialog"));
        }
    }

    /// <summary>
    /// The progress dialog is shown before generation starts, and the finally block dismisses it
    /// whether generation returns a result, returns an error or throws. An exception still reaches
    /// the caller, ShareOrSaveGameFile, which reports it.
    /// </summary>
    private static async Task<PlayedGamePdfPrintHelper.PlayedGamePdfResult?> GeneratePdfFromGameFileWithProgressAsync(string filePath, string gameName, string? outputPdfFilePath = null)
    {
        var progressDialog = ProgressDialog.NewInstance(
            BasePage,
            "Export PDF",
            "Veuillez patienter pendant la génération du PDF...",
            "export_game_file_as_pdf_progress_dialog",
            null,
            null
        );

        BasePage.ShowDialog(progressDialog);

        try
        {
            return await PlayedGamePdfPrintHelper.GenerateFromGameFileAsync(filePath, gameName, outputPdfFilePath);
        }
        finally
        {
            progressDialog.Dismiss(BasePage);
        }
    }

    /// <summary>
    /// The path goes to the start dialog first, and this dialog closes afterwards.
    /// </summary>
    private void PickGameFile(string filePath)
    {
        GameStartDialog.GameFilePicked(filePath);
        Dismiss();
    }

    private static View CreateEmptyLabel()
    {
        return new CustomRegularLabel
        {
            HeightRequest = 40,
            Text = "Le dossier est vide",
            TextColor = Colors.defaultTextColor,
            FontSize = GetMessageFontSize(),
            VerticalTextAlignment = TextAlignment.Center,
        };
    }

    /// <summary>
    /// Sorts game files newest first. The main key is the date parsed from the file name; a name
    /// that does not parse counts as DateTime.MinValue and goes after every dated file. Equal dates
    /// fall back to newer creation time first, then smaller size first. Any file-system exception
    /// makes the two files compare as equal.
    /// </summary>
    public class FileSortComparer : IComparer<string>
    {
        public int Compare(string? filePath1, string? filePath2)
        {
            // Arguments are swapped to sort in descending order. If file 1 parses to a later date,
            // this gives a negative value and file 1 comes first.
            var dateCompareResult = GetDate(filePath2!).CompareTo(GetDate(filePath1!));

            if (dateCompareResult != 0)
                return dateCompareResult;

            try
            {
                var dateCreation1 = new FileInfo(filePath1!).CreationTime;
                var dateCreation2 = new FileInfo(filePath2!).CreationTime;

                if (!dateCreation1.Equals(dateCreation2))
                    return dateCreation2.CompareTo(dateCreation1);

                var fileSize1 = new FileInfo(filePath1!).Length;
                var fileSize2 = new FileInfo(filePath2!).Length;
                return fileSize1.CompareTo(fileSize2);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        private static DateTime GetDate(string filePath)
        {
            var fileName = new FileInfo(filePath).Name;
            // Replace removes every ".txt" in the name, not only the extension, before matching
            // GameFileNamePattern.
            var date = DateTools.GetDateFromString(fileName.Replace(".txt", ""), DateTools.GameFileNamePattern);
            return date ?? DateTime.MinValue;
        }
    }

    /// <summary>
    /// Sorts folders named as two space-separated parts, a month name then a year number, newest
    /// first. Year is compared first, then month, both in descending order. With equal years, month
    /// 11 comes before month 3. A name that does not fit counts as year 0 and month 0, so it goes
    /// after folders with positive years.
    /// </summary>
    public class FolderSortComparer : IComparer<string>
    {
        public int Compare(string? folderPath1, string? folderPath2)
        {
            var folder1 = new DirectoryInfo(folderPath1!).Name;
            var folder2 = new DirectoryInfo(folderPath2!).Name;

            var monthNum1 = GetMonthNum(folder1);
            var monthNum2 = GetMonthNum(folder2);

            var yearNum1 = GetYearNum(folder1);
            var yearNum2 = GetYearNum(folder2);

            if (yearNum1 == yearNum2)
                return monthNum2.CompareTo(monthNum1);

            return yearNum2.CompareTo(yearNum1);
        }

        private static int GetMonthNum(string folderName)
        {
            // The name must split into exactly two parts; a name with more spaces gives 0. An
            // unknown month word also gives 0.
            var folderSplit = folderName.Split(' ');
            if (folderSplit.Length == 2)
            {
                var monthNum = DateTools.GetMonthNum(folderSplit[0]);
                if (monthNum != null) return monthNum.Value;
            }

            return 0;
        }

        private static int GetYearNum(string folderName)
        {
            var folderSplit = folderName.Split(' ');
            // A second part that is not an integer gives year 0, same as a wrong part count.
            if (folderSplit.Length == 2 && int.TryParse(folderSplit[1], out var yearNum))
                return yearNum;

            return 0;
        }
    }

    /// <summary>
    /// Root of browsing: the first folder listed, and the level where the parent button turns off.
    /// </summary>
    private static string BaseFolderPath => BasePaths.TalreLiaGamesDirectoryPath;

    /// <summary>
    /// These overrides hand the named XAML elements to the base dialog, which uses them for layout,
    /// scrolling, the title and the close cross.
    /// </summary>
    protected override Grid MainDialogLayout => GameFilePickerDialogMainLayoutVar;

    protected override ScrollView DialogMainScrollView => GameFilePickerDialogMainScrollViewVar;

    protected override Label DialogTitleLabel => GameFilePickerDialogTitleLabelVar;

    protected override Grid CrossToQuitLayout => GameFilePickerDialogTitleLayoutVar;

    private void ParentFolderButtonVar_OnClicked(object sender, EventArgs e)
    {
        var parentFolder = new DirectoryInfo(CurrentFolderPath).Parent;
        // The null-forgiving operator assumes a parent exists. That holds because the button is
        // disabled at the root, and any deeper folder has one.
        CurrentFolderPath = parentFolder!.FullName;
        DisplayContent();
    }

    /// <summary>
    /// Folder names get their first letter upper case and the rest lower case, so "ABC DEF" becomes
    /// "Abc def". A file name that parses with GameFileNamePattern becomes a formatted date and
    /// time such as "dd/MM/yyyy à HH'h'mm". Otherwise the raw name, extension included, is shown.
    /// </summary>
    private static string AdjustFileOrFolderName(string folderOrFileName, bool isFolder)
    {
        if (isFolder)
        {
            return char.ToUpper(folderOrFileName[0]) +
                   folderOrFileName[1..].ToLower();
        }

        var fileDate = DateTools.GetDateFromString(folderOrFileName.Replace(".txt", ""), DateTools.GameFileNamePattern);
        return fileDate != null ? DateTools.DateToString(fileDate.Value, "dd/MM/yyyy à HH'h'mm") : folderOrFileName;
    }

    /// <summary>
    /// Lists only the direct children of the folder, without recursion and with no extension
    /// filter, then sorts each list with its own comparer.
    /// </summary>
    private static void ListFilesOrFolders(string folderPath, out List<string> files, out List<string> folders)
    {
        files = [];
        folders = [];

        files.AddRange(Directory.GetFiles(folderPath).ToList());
        folders.AddRange(Directory.GetDirectories(folderPath).ToList());

        files.Sort(new FileSortComparer());
        folders.Sort(new FolderSortComparer());
    }
}
