using System;
using System.Linq;
using System.Reflection;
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
    /// The program started as its start command does: the host's loop runs AppDelegate's
    /// FinishedLaunching (CreateMauiApp -> MauiProgram -> App -> AppShell -> TalreLiaMenuPage).
    /// </summary>
    public class StartTests
    {
        private static readonly object StartLock = new();
        private static TalreLiaMenuPage menuPage;

        private static TalreLiaMenuPage Start()
        {
            lock (StartLock)
            {
                if (menuPage != null) return menuPage;
                var stubs = typeof(UIKit.UIApplication).Assembly;
                var loopType = stubs.GetType("UIKit.MainLoop")!;
                var loop = Activator.CreateInstance(loopType, true);
                stubs.GetType("UIKit.MacHost")!.GetMethod("InstallPlatformServices", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, new[] { loop });
                new Thread(() => loopType.GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(loop, null)) { IsBackground = true }.Start();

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

            OnLoop(() =>
            {
                page.FindByName<MainMenuButton>("FreePlayButton").SendClicked();
                return true;
            });

            var dialog = OnLoop(() => page.DisplayedDialogs.Peek());
            Assert.IsType<UserValidationKeyDialog>(dialog);
            Assert.Contains(OnLoop(() => dialog.GetVisualTreeDescendants().OfType<SimpleLabelButton>().Select(button => button.Text).ToList()),
                text => text == "Jouer gratuitement");
        }
    }
}
