/*
 * Dialog that lists game files and folders for the page to choose from. Init maps the XAML
 * controls and shows the choose-any-file button only when the page enables it. It then fills the
 * list with buttons supplied by the page, each bound to the page's GameFileTapped command with the
 * button itself as the parameter. Picking passes a path to the page's GameFilePicked and closes
 * the dialog. ListFilesOrFolders keeps visible folders and .dupli or .ods files that are not save
 * versions, sorting files in descending order and folders in ascending order.
 */
using System.Diagnostics.CodeAnalysis;
using TalreLia.pages;

namespace TalreLia.dialogs;

public partial class GameFilePickerDialog : BaseDialogWithTitle
{
    /// <summary>
    /// This property is write-only: setting it forwards the path to the parent-folder button.
    /// </summary>
    private string CurrentFolderPath { set => ParentFolderButtonVar.PreviousFolderPath = value; }

    private GameStartDialog GameStartDialog { set => ParentFolderButtonVar.GameStartDialog = value; }

    private void InitBottomButton()
    {
        ChooseAnyFileButton!.IsVisible = BasePage is { IsGameFilePickerDialogChooseAnyFileEnabled: true };
    }

    private void ChooseAnyFileAction(object sender, EventArgs e)
    {
        // Passes an empty path to GameFilePicked and then closes the dialog.
        PickGameFile(string.Empty);
    }

    protected override void Init(BasePage basePage)
    {
        InitializeComponent();

        base.Init(basePage);

        MainLayout = GameFilePickerDialogMainLayoutVar;
        TitleLayout = GameFilePickerDialogTitleLayoutVar;
        TitleLabel = GameFilePickerDialogTitleLabelVar;
        MainScrollView = GameFilePickerDialogMainScrollViewVar;
        CustomMessageLayout = FoldersAndFilesLayoutVar;
        ButtonsGrid = BottomButtonsGridVar;

        InitBottomButton();

        DisplayContent();
    }

    private void DisplayContent()
    {
        FoldersAndFilesLayoutVar.Children.Clear();
        foreach (var (button, folderPath) in BasePage!.GetGameFilePickerFilesOrFoldersButtonsAndPath())
        {
            if (button == null) continue;

            button.BindingContext = BasePage;
            button.SetBinding(ImageButton.CommandProperty, new Binding(nameof(BasePage.GameFileTapped)));
            // The button passes itself so the command receives the tapped entry.
            button.CommandParameter = button;
            FoldersAndFilesLayoutVar.Children.Add(button);
            
            // When several entries carry a folder path, the last non-null one is kept.
            if (folderPath != null)
            {
                CurrentFolderPath = folderPath;
            }
        }
    }

    private void PickGameFile(string filePath)
    {
        BasePage!.GameFilePicked(filePath);
        Dismiss();
    }

    private static void ListFilesOrFolders(string folderPath, out List<string> files, out List<string> folders)
    {
        files = [];
        folders = [];
        // A missing folder yields two empty lists rather than an exception.
        if (!Directory.Exists(folderPath)) return;

        files = Directory.GetFiles(folderPath).ToList();
        folders = Directory.GetDirectories(folderPath).ToList();

        folders.RemoveAll(path =>
        {
            var directoryInfo = new DirectoryInfo(path);
            return (directoryInfo.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden;
        });

        files.RemoveAll(path =>
        {
            if (GameStartService.DirectoryNameMightBeSaveVersion(path)) return true;
            var extension = Path.GetExtension(path);
            // The extension match is exact, so ".ODS" or ".Dupli" files are dropped.
            return extension is not ".dupli" and not ".ods";
        });

        files.Sort(new FileSortComparer());
        folders.Sort(new FolderSortComparer());
    }

    public class FileSortComparer : IComparer<string>
    {
        /// <summary>
        /// The negated comparison sorts files in descending order, so "b" comes before "a".
        /// </summary>
        public int Compare(string? x, string? y) => -string.Compare(x, y, StringComparison.CurrentCulture);
    }

    public class FolderSortComparer : IComparer<string>
    {
        public int Compare(string? x, string? y) => string.Compare(x, y, StringComparison.CurrentCulture);
    }

    private void ParentFolderButtonVar_OnClicked(object? sender, EventArgs e)
    {
    }
}
