using System;
using System.Linq;
using System.Threading;
using Classic.Code;
using Classic.dialogs;
using Classic.pages;
using Classic.uiutils;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using TalreLia.tools;
using Xunit;

namespace TalreLia.Tests
{
    /// <summary>
    /// Classic started as its start command does (Classic.Program.Main -> ClassicAppDelegate):
    /// the host's loop runs FinishedLaunching (CreateMauiApp -> MauiProgram -> Classic.App ->
    /// ClassicMenuPage).
    /// </summary>
    [Collection("MacHost")]
    public class ClassicStartTests
    {
        private static readonly object StartLock = new();
        private static ClassicMenuPage menuPage;

        private static ClassicMenuPage Start()
        {
            lock (StartLock)
            {
                if (menuPage != null) return menuPage;
                UIKit.MacHost.StartInBackground();

                // No key, no account, no subscription, and the free games not chosen yet.
                SecurityTool.IsUnsubscribedPlayer = false;
                OnLoop(() => new ClassicAppDelegate().FinishedLaunching(null, null));
                Assert.True(SpinWait.SpinUntil(() => OnLoop(() => (Application.Current?.MainPage as NavigationPage)?.CurrentPage) is ClassicMenuPage, 20000));
                menuPage = (ClassicMenuPage)OnLoop(() => ((NavigationPage)Application.Current.MainPage).CurrentPage);
                return menuPage;
            }
        }

        private static T OnLoop<T>(Func<T> func) => MainThread.InvokeOnMainThreadAsync(func).GetAwaiter().GetResult();

        /// <summary>
        /// The menu's button whose title is the given text.
        /// </summary>
        private static MainMenuNewButton MenuButton(ClassicMenuPage page, string title) =>
            OnLoop(() => page.GetVisualTreeDescendants().OfType<MainMenuNewButton>()
                .First(button => button.GetVisualTreeDescendants().OfType<Label>().Any(label => label.Text == title)));

        [Fact]
        public void TheStartShowsTheClassicMenuWithItsFreeGamesButton()
        {
            var page = Start();

            Assert.NotNull(MenuButton(page, "Je teste gratuitement"));
        }

        [Fact]
        public void TrainingWithoutALicenceOrSubscriptionOffersTheBotsOfTheFreeGames()
        {
            var page = Start();
            // No free game played yet (the counter is shared with the other tests).
            PreferencesHelper.RemoveKeys("free_game_to_play_num_key");

            OnLoop(() =>
            {
                MenuButton(page, "Je teste gratuitement").SendClicked();
                MenuButton(page, "Entraînement").SendClicked();
                return true;
            });

            Assert.IsType<ChooseBotDialog>(OnLoop(() => page.DisplayedDialogs.Peek()));
            Assert.True(SecurityTool.IsUnsubscribedPlayer);
        }
    }
}
