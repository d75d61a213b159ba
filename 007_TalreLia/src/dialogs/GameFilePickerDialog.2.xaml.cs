/*
 * Lets the user browse folders, starting from the local save directory, and pick a game file that
 * then starts as a CoupCouran training game. DisplayContent lists the non-hidden subfolders and
 * files of CurrentFolderPath as buttons, folders before files, each sorted by name. A folder
 * button switches CurrentFolderPath and redraws, and the parent button moves up one level. Picking
 * a file, from the list or through the any-file selector, dismisses the dialog, reads the whole
 * file as text and hands it to GameStartDialog; failures are written to the debug file and shown
 * as an error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TalreLia.local_save;
using TalreLia.main_carriers;
using TalreLia.pages;
using TalreLia.tools_for_game;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace TalreLia.dialogs;

public partial class GameFilePickerDialog
{
    /// <summary>
    /// Browsing starts at the local save base directory and stays in effect across redraws for as
    /// long as the dialog exists.
    /// </summary>
    private string CurrentFolderPath { set; get; } = LocalSaveHelper.BaseDir;
    /// <summary>
    /// Must hold the start dialog before any file is picked, because PickGameFile calls
    /// StartGameImpl on it.
    /// </summary>
    private GameStartDialog GameStartDialog { set; get; } = null!;

    private void InitBottomButton()
    {
        ChooseAnyFileButtonVar.Clicked += ChooseAnyFileAction;
    }

    private void ChooseAnyFileAction(object? sender, EventArgs e)
    {
        // A file chosen this way skips the folder listing; if the selection returns a null file
        // name, nothing happens.
        PageCarrier.SelectFile(SharedSaveManager.AnyFile, sf =>
        {
            if (sf.FileName != null)
            {
                PickGameFile(sf.FileName);
            }
        });
    }

    protected override void Init(BasePage? basePage = null)
    {
        base.Init(basePage);
        InitializeComponent();
        InitBottomButton();
        // The listing is deferred to a main-thread callback, which runs after InitializeComponent
        // has created the controls.
        Device.BeginInvokeOnMainThread(DisplayContent);
    }

    private void DisplayContent()
    {
        ListFilesOrFolders(CurrentFolderPath, out List<string> files, out List<string> folders);

        // The handler is removed before it is added because DisplayContent runs again on every
        // folder change; without the removal, one click would move up several levels.
        ParentFolderButtonVar.Clicked -= ParentFolderButtonVar_OnClicked;
        ParentFolderButtonVar.Clicked += ParentFolderButtonVar_OnClicked;

        GameFilePickerDialogTitleLabelVar.Text = CurrentFolderPath;
        // Old buttons are cleared, so each call rebuilds the whole list from the folder's current
        // contents.
        FoldersAndFilesLayoutVar.Children.Clear();

        foreach (string folder in folders)
        {
            string fName = Path.GetFileName(folder);
            Button button = new Button()
            {
                Text = fName,
                BackgroundColor = StyleHelper.FigmaPopupButtonBackgroundColor,
                TextColor = StyleHelper.FigmaPopupButtonTextColor,
                CornerRadius = StyleHelper.FigmaDialogButtonCornerRadius
            };
            button.Clicked += (o, args) =>
            {
                // The lambda captures this iteration's folder, so each button opens its own path.
                CurrentFolderPath = folder;
                DisplayContent();
            };
            // Width is proportional (1 means the full width of the layout), while height is the
            // absolute DialogLineHeight.
            AbsoluteLayout.SetLayoutBounds(button, new Rect(0f, 0f, 1f, StyleHelper.DialogLineHeight));
            AbsoluteLayout.SetLayoutFlags(button, AbsoluteLayoutFlags.WidthProportional);
            FoldersAndFilesLayoutVar.Children.Add(button);
        }

        foreach (string file in files)
        {
            string fName = Path.GetFileName(file);
            Button button = new Button()
            {
                Text = fName,
                BackgroundColor = StyleHelper.FigmaPopupButtonBackgroundColor,
                TextColor = StyleHelper.FigmaPopupButtonTextColor,
                CornerRadius = StyleHelper.FigmaDialogButtonCornerRadius
            };
            // File buttons do not change CurrentFolderPath; they start loading the selected file
            // right away.
            button.Clicked += (o, args) => { PickGameFile(file); };
            AbsoluteLayout.SetLayoutBounds(button, new Rect(0f, 0f, 1f, StyleHelper.DialogLineHeight));
            AbsoluteLayout.SetLayoutFlags(button, AbsoluteLayoutFlags.WidthProportional);
            FoldersAndFilesLayoutVar.Children.Add(button);
        }
    }

    private void PickGameFile(string filePath)
    {
        // The dialog is dismissed first. Loading happens in the callback, where a loading dialog
        // is shown on the current page and the work is handed to RunOnTopDialog.
        DismissAndClearDialogAsync(() =>
        {
            PageCarrier.CurrentPage.ShowFigmaLoadingDialog();
            PageCarrier.CurrentPage.PopUpManager.RunOnTopDialog(async () =>
            {
                try
                {
                    // The mode is set to NotPlaying before the file is read, so it stays reset
                    // even when reading or starting fails.
                    PageCarrier.CurrentPage.SetCoupCouranMode(CoupCouranModeEnum.NotPlaying);
                    string gameJson = File.ReadAllText(filePath);
                    await GameStartDialog.StartGameImpl<CoupCouranGameController, CoupCouranTrainingState>(
                        filePath,
                        TrainingGameEnum.CoupCouran, SelectedJoker, gameJson);
                }
                catch (Exception e)
                {
                    // Any failure in reading or starting dismisses the loading dialog, writes the
                    // exception type, message and absolute path to the debug file, and then shows
                    // the error.
                    PageCarrier.CurrentPage.DismissFigmaLoadingDialog();
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine(e.GetType().Name);
                    sb.AppendLine(e.Message);
                    sb.AppendLine("[AbsoluteGamePath]: " + filePath);
                    DebugPage.WriteLineInDebugFile(sb.ToString());
                    PageCarrier.CurrentPage.PopUpManager.ShowError(e);
                }
            });
        });
    }

    /// <summary>
    /// Directory.GetFiles and GetDirectories return full paths, and entries with the Hidden
    /// attribute are dropped. Both calls throw if the folder cannot be read, for example with
    /// UnauthorizedAccessException.
    /// </summary>
    private static void ListFilesOrFolders(string folderPath, out List<string> files, out List<string> folders)
    {
        string[] fileNamesTmp = Directory.GetFiles(folderPath);
        string[] folderNamesTmp = Directory.GetDirectories(folderPath);
        files = new List<string>();
        folders = new List<string>();

        foreach (string fileName in fileNamesTmp)
        {
            bool isNotHidden = (File.GetAttributes(fileName) & FileAttributes.Hidden) == 0;
            if (isNotHidden)
            {
                files.Add(fileName);
            }
        }

        foreach (string folderName in folderNamesTmp)
        {
            bool isNotHidden = (File.GetAttributes(folderName) & FileAttributes.Hidden) == 0;
            if (isNotHidden)
            {
                folders.Add(folderName);
            }
        }

        // Both lists are sorted by an ordinal comparison of the last path segment, so uppercase
        // comes before lowercase: "Z.json" sorts ahead of "a.json".
        files.Sort(new FileSortComparer());
        folders.Sort(new FolderSortComparer());
    }

    private void ParentFolderButtonVar_OnClicked(object? sender, EventArgs e)
    {
        // At the root, GetParent returns null and the click does nothing.
        DirectoryInfo? parentFolder = Directory.GetParent(CurrentFolderPath);
        if (parentFolder == null)
        {
            return;
        }

        string previousFolderPath = CurrentFolderPath;
        CurrentFolderPath = parentFolder.FullName;
        try
        {
            // Only UnauthorizedAccessException is caught here; any other exception from the
            // listing leaves the click handler with CurrentFolderPath already changed.
            DisplayContent();
        }
        catch (UnauthorizedAccessException ex)
        {
            // The folder cannot be listed, so browsing stays in the folder shown before.
            CurrentFolderPath = previousFolderPath;
            PageCarrier.CurrentPage.PopUpManager.ShowError(ex);
        }
    }

    public class FileSortComparer : IComparer<string>
    {
        /// <summary>
        /// Throws ApplicationException on a null entry instead of ordering it, and otherwise
        /// compares only the file names, ordinally.
        /// </summary>
        public int Compare(string? x, string? y)
        {
            if (x == null || y == null)
            {
                throw new ApplicationException("Did not expect null value");
            }

            return string.Compare(Path.GetFileName(x), Path.GetFileName(y), StringComparison.Ordinal);
        }
    }

    public class FolderSortComparer : IComparer<string>
    {
        /// <summary>
        /// Uses the same ordering as FileSortComparer, applied to folder paths.
        /// </summary>
        public int Compare(string? x, string? y)
        {
            if (x == null || y == null)
            {
                throw new ApplicationException("Did not expect null value");
            }

            return string.Compare(Path.GetFileName(x), Path.GetFileName(y), StringComparison.Ordinal);
        }
    }
}
