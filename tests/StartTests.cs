using System;
using System.Linq;
using System.Threading;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using Xunit;

namespace TalreLia.Tests
{
    /// <summary>
    /// The started app owns Application.Current: its tests run apart from the others.
    /// </summary>
    [CollectionDefinition("MacHost", DisableParallelization = true)]
    public class MacHostCollection
    {
    }

    /// <summary>
    /// The program started as its start command does: the host's loop runs AppDelegate's
    /// FinishedLaunching (CreateMauiApp -> MauiProgram -> App -> AppShell -> TalreLiaMenuPage).
    /// </summary>
    [Collection("MacHost")]
    public class StartTests
    {
        private static readonly object StartLock = new();
        private static TalreLiaMenuPage menuPage;

        internal static TalreLiaMenuPage Start()
        {
            lock (StartLock)
            {
                if (menuPage != null) return menuPage;
                UIKit.MacHost.StartInBackground();

                // No key is stored and the trial games have not been chosen yet.
                SecurityTool.IsUnsubscribedPlayer = false;
                OnLoop(() => new AppDelegate().FinishedLaunching(null, null));
                Assert.True(SpinWait.SpinUntil(() => OnLoop(() => Shell.Current?.CurrentPage) is TalreLiaMenuPage, 20000));
                menuPage = (TalreLiaMenuPage)OnLoop(() => Shell.Current.CurrentPage);
                return menuPage;
            }
        }

        private static T OnLoop<T>(Func<T> func) => MainThread.InvokeOnMainThreadAsync(func).GetAwaiter().GetResult();

        [Fact]
        public void TheMenuPageShowsItsMenuButtons()
        {
            var page = Start();

            foreach (var name in new[] { "FreePlayButton", "ToppingButton", "OnlineGameButton", "ToppingTournamentButton",
                         "HandleBattleButton", "HandleBattleServerButton", "CheckWordButtonVar", "AboutButtonVar", "DisableActivationKeyButtonVar" })
                Assert.NotNull(OnLoop(() => page.FindByName<View>(name)));
        }

        [Fact]
        public void FreeTrainingWithoutALicenceOffersTheTrialGames()
        {
            var page = Start();
            int keyDialogsNumber = OnLoop(() => page.DisplayedDialogs.OfType<UserValidationKeyDialog>().Count());

            OnLoop(() =>
            {
                page.FindByName<MainMenuButton>("FreePlayButton").SendClicked();
                return true;
            });

            // The newest key dialog (a stack lists its top first); a start-up message may show over it.
            Assert.Equal(keyDialogsNumber + 1, OnLoop(() => page.DisplayedDialogs.OfType<UserValidationKeyDialog>().Count()));
            var dialog = OnLoop(() => page.DisplayedDialogs.OfType<UserValidationKeyDialog>().First());
            Assert.Contains(OnLoop(() => dialog.GetVisualTreeDescendants().OfType<SimpleLabelButton>().Select(button => button.Text).ToList()),
                text => text == "Jouer gratuitement");
        }
    }
}
