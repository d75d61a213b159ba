/*
 * Drives the started program through its own buttons and dialogs from the test thread, to check
 * the game file picker, the free-training page's menu, the key dialog and the licensed-players
 * update in the About dialog. Each instance first takes the menu from StartTests.Start. The
 * constructor then starts a FederationServer over a fresh temp folder and writes its base URL into
 * base_url.txt, and Dispose stops the server and restores or deletes that file. Every UI read or
 * click goes through OnLoop on the main thread, and WaitFor and Dialog poll that way for up to ten
 * seconds until a page or dialog shows. The MacHost collection runs these tests one at a time with
 * StartTests, since they share one started program.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using SQLite;
using Stubs.Servers;
using TalreLia.dialogs;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using Xunit;

namespace TalreLia.Tests
{
    /// <summary>
    /// The tools around a game, each run from the started program's own buttons: the game file
    /// picker (replay, export), the free-training page's menu, the key dialog and the About dialog,
    /// the last two against the federation replacement pointed at through base_url.txt.
    /// </summary>
    [Collection("MacHost")]
    public class ToolsJobsTests : IDisposable
    {
        /// <summary>
        /// The file lives in the program's app data folder, so its earlier bytes are kept in
        /// keptBaseUrl and put back by Dispose.
        /// </summary>
        private static string BaseUrlFile => Path.Combine(FileTool.BaseAppDataSystemFolder, "base_url.txt");

        /// <summary>
        /// Field initializers run before the constructor body, so the program is started, or given
        /// back on its menu with pages and dialogs closed, before the server starts.
        /// </summary>
        private readonly TalreLiaMenuPage menu = StartTests.Start();
        /// <summary>
        /// Each instance gets its own temp folder as the server's data, where a test can place
        /// files for the server to hand out, as licencies.db below.
        /// </summary>
        private readonly string data = Directory.CreateTempSubdirectory().FullName;
        private readonly FederationServer server;
        /// <summary>
        /// Null when no base_url.txt existed, which makes Dispose delete the file instead of
        /// rewriting it.
        /// </summary>
        private readonly byte[] keptBaseUrl;

        public ToolsJobsTests()
        {
            server = new FederationServer(data);
            server.Start();
            // Read before the write below, so the earlier content survives the test.
            keptBaseUrl = File.Exists(BaseUrlFile) ? File.ReadAllBytes(BaseUrlFile) : null;
            File.WriteAllText(BaseUrlFile, server.BaseUrl);
        }

        public void Dispose()
        {
            // xUnit calls Dispose after each test of the class, so every test has its own server
            // and its own restored file.
            server.Stop();
            if (keptBaseUrl != null) File.WriteAllBytes(BaseUrlFile, keptBaseUrl);
            else File.Delete(BaseUrlFile);
        }

        /// <summary>
        /// UI elements are read and changed on the main thread: this runs func there, waits, and
        /// returns its result or rethrows its exception.
        /// </summary>
        private static T OnLoop<T>(Func<T> func) => MainThread.InvokeOnMainThreadAsync(func).GetAwaiter().GetResult();

        private static T WaitFor<T>(Func<T> find) where T : class
        {
            T found = null;
            // The assignment inside the lambda keeps the last value found; after 10 s with nothing
            // found the assert fails instead of returning null.
            Assert.True(SpinWait.SpinUntil(() => (found = OnLoop(find)) != null, 10000));
            return found;
        }

        /// <summary>
        /// With which left null, the ?? true accepts every dialog, so the first displayed dialog of
        /// type T is taken.
        /// </summary>
        private static T Dialog<T>(BasePage page, Func<T, bool> which = null) where T : BaseDialog =>
            WaitFor(() => page.DisplayedDialogs.OfType<T>().FirstOrDefault(dialog => which?.Invoke(dialog) ?? true));

        /// <summary>
        /// A label's FormattedText is preferred over its Text; the joined lines let a dialog be
        /// picked by words of its message.
        /// </summary>
        private static string Text(Element element) => OnLoop(() => string.Join("\n", element.GetVisualTreeDescendants().OfType<Label>()
            .Select(label => label.FormattedText?.ToString() ?? label.Text)));

        /// <summary>
        /// Clicks the button (a dialog's or a menu row) that shows the text.
        /// </summary>
        private static void Press(Element root, string text) => OnLoop(() =>
        {
            // A button must show the text exactly, while a label need only start with it, so a
            // menu row such as "Reliquat (95)" can match; First throws when nothing matches.
            Element element = root.GetVisualTreeDescendants().OfType<Element>().First(view =>
                (view as SimpleLabelButton)?.Text == text || (view as Label)?.Text?.StartsWith(text) == true);
            // Climbs to the GridButton holding the match; a match with no GridButton above it
            // reaches a null parent and throws.
            while (element is not GridButton)
                element = element.Parent;
            ((GridButton)element).SendClicked();
            // The value only lets the generic OnLoop run this as an action.
            return true;
        });

        private static void Click(BasePage page, string name) => OnLoop(() =>
        {
            page.FindByName<GridButton>(name).SendClicked();
            return true;
        });

        private static FreeTrainingPage FreeTrainingPage() => WaitFor(() => Shell.Current.CurrentPage as FreeTrainingPage);

        [Fact]
        public void SavedGameIsBrowsedReplayedAndSavedAsPdf()
        {
            // Behind the licence check: what the menu's button does once the check lets a player through.
            SecurityTool.IsUnsubscribedPlayer = false;
            SecurityTool.FreeGameToPlayNum = 1;
            new TalreLia.save.FreeTrainingGameStorer().RemoveStoredGame();
            // A name in the program's game-file date pattern, so the picker lists the file as a
            // game of the current month.
            var fileName = DateTools.DateToString(DateTime.Now.AddMinutes(-1), DateTools.GameFileNamePattern) + ".txt";
            // The month's only saved game (games other tests played this month are taken away).
            Directory.CreateDirectory(FileTool.CurrentMonthGameFolderPath);
            foreach (var file in Directory.GetFiles(FileTool.CurrentMonthGameFolderPath))
                File.Delete(file);
            // The two rounds go through GetGameTxtContent, as the program writes them at a game's
            // end, with the settings ToolsTests reads back.
            File.WriteAllText(Path.Combine(FileTool.CurrentMonthGameFolderPath, fileName), GameFileExport.GetGameTxtContent(
                " 1.\tAEINRST\n 2.\tEEILMNO\tRETSINA \tH 4   70\n\t\t\tMOLIN(E) \t5E   26\n", GameSettings.DefaultValue, true, 9, VocLevel.ADULT, 96));
            OnLoop(() =>
            {
                // Run as the menu's button runs it once the licence check lets a player through:
                // the free-training page opens with its start dialog.
                new TalreLia.save.LoadNormalFreeTrainingGameTask(menu).DoInBackgroundAsync();
                return true;
            });
            var page = FreeTrainingPage();
            var startDialog = Dialog<FreeTrainingGameStartDialog>(page);

            OnLoop(() =>
            {
                startDialog.FindByName<GridButton>("RightImageButtonVar").SendClicked();
                return true;
            });
            var picker = Dialog<GameFilePickerDialog>(page);
            // The month folder, shown with a capital.
            Press(picker, char.ToUpper(FileTool.CurrentMonthGameFolderName[0]) + FileTool.CurrentMonthGameFolderName[1..]);
            // With the month folder emptied above, the first row listed is the file just written.
            var fileRow = WaitFor(() => picker.FindByName<VerticalStackLayout>("FoldersAndFilesLayoutVar").Children.OfType<Grid>().FirstOrDefault());
            // The row's second button leads to the PDF prompt awaited next.
            OnLoop(() =>
            {
                ((GridButton)fileRow.Children[1]).SendClicked();
                return true;
            });
            Press(Dialog<SimpleAskDialog>(page, dialog => Text(dialog).Contains("PDF")), "Enregistrer");
            // The PDF is looked for in the user's Documents folder, under a name built from the
            // game file's name without its extension.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                "Partie TalreLia - " + Path.GetFileNameWithoutExtension(fileName) + ".pdf")), 10000));

            // The row's first button picks the file as the game to replay.
            OnLoop(() =>
            {
                ((GridButton)fileRow.Children[0]).SendClicked();
                return true;
            });
            Press(startDialog, "Valider");
            // After "Valider", the page drives that file's game, with its path kept relative: the
            // month folder name joined with the file name.
            Assert.True(SpinWait.SpinUntil(() => OnLoop(() => page.IsCurrentDrivenGamePathRelative()
                && page.GetCurrentDrivenGameFilepath(false) == Path.Combine(FileTool.CurrentMonthGameFolderName, fileName)), 10000));
        }

        [Fact]
        public void InGameToolsOpenFromTheFreeTrainingPageMenu()
        {
            var page = StartTests.OpenTrialGame(1);
            Press(Dialog<FreeTrainingGameStartDialog>(page), "Valider");
            // The tutorial is offered only sometimes; when it is, its two prompts are both
            // answered with "Passer le tutoriel".
            if (OnLoop(() => page.DisplayedDialogs.Any(dialog => Text(dialog).Contains("Tutoriel"))))
            {
                Press(Dialog<SimpleAskDialog>(page), "Passer le tutoriel");
                Press(Dialog<SimpleAskDialog>(page, dialog => Text(dialog).Contains("vraiment")), "Passer le tutoriel");
            }
            Click(page, "MainButtonVar");
            Assert.True(SpinWait.SpinUntil(() => OnLoop(() => page.TrainingManager.IsRoundRunning), 10000));
            var menuGrid = OnLoop(() => page.FindByName<Grid>("MoreMenuGridVar"));

            Click(page, "MoreButtonVar");
            // The bag of 102 letters less the 7 drawn.
            Press(menuGrid, "Reliquat (95)");
            Dialog<ReliquateDialog>(page);
            Click(page, "MoreButtonVar");
            Press(menuGrid, "Feuille de route");
            // No round has ended yet, so the road map lists no move.
            Assert.Contains("Aucun coup joué", Text(Dialog<DesktopFreeTrainingRoadMapDialog>(page)));
            Click(page, "MoreButtonVar");
            Press(menuGrid, "Mettre le jeu en pause");
            // Checked at once, without polling: the click ran to its end on the main thread inside
            // OnLoop.
            Assert.True(OnLoop(() => page.IsGameInPause));
        }

        [Fact]
        public void KeyActivationIsRefusedWithTheProgramsMessage()
        {
            // As at start: no key stored and no trial chosen, so FreePlayButton opens the key
            // dialog.
            SecurityTool.IsUnsubscribedPlayer = false;
            Click(menu, "FreePlayButton");
            var keyDialog = Dialog<UserValidationKeyDialog>(menu);
            OnLoop(() =>
            {
                // The four entries KeyArea1EntryVar to KeyArea4EntryVar each get the same four
                // letters.
                foreach (var area in Enumerable.Range(1, 4))
                    keyDialog.FindByName<Entry>("KeyArea" + area + "EntryVar").Text = "ABCD";
                return true;
            });

            Press(keyDialog, "Valider la clé");

            // No serial number on this host (no IOKit): the Mac layer's own message, before any request.
            Dialog<SimpleAskDialog>(menu, dialog => Text(dialog).Contains("L'ID unique de l'appareil n'a pas pu être déterminé."));
        }

        [Fact]
        public void AboutDialogUpdatesTheLicensedPlayersList()
        {
            SecurityTool.IsUnsubscribedPlayer = false;
            var local = BasePage.FileTool.LicensedPlayersEditableFilePath;
            // Kept to be written back in the finally block, or null so that the file made here is
            // deleted.
            var kept = File.Exists(local) ? File.ReadAllBytes(local) : null;
            var published = Path.Combine(data, "licencies.db");
            if (kept == null)
                BasePage.InitLicenciesDatabaseFile().GetAwaiter().GetResult();
            File.Copy(local, published);
            // One row added to the copy makes it differ from the local file, so matching bytes
            // afterwards show the update came from the server.
            using (var db = new SQLiteConnection(published))
                db.Execute("INSERT INTO licencies (prenom, nom, licence) VALUES (?, ?, ?)", "Zoé", "NOUVEAU", "100009");
            try
            {
                Click(menu, "AboutButtonVar");
                Press(Dialog<AboutDialog>(menu), "La liste des licencié(e)s");

                Dialog<BaseOkDialog>(menu, dialog => Text(dialog).Contains("La base de données des licencié(e)s a bien été mise à jour."));
                Assert.Equal(File.ReadAllBytes(published), File.ReadAllBytes(local));
            }
            finally
            {
                if (kept != null) File.WriteAllBytes(local, kept);
                else File.Delete(local);
            }
        }
    }
}
