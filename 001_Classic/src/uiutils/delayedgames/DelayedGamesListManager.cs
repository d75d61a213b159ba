/*
 * Drives one collapsible on-screen list of delayed games: a title button toggles expansion, a
 * label explains an empty or disconnected state, and a stack holds one DelayedGameButton per game
 * from the client's delayed-games info. EndedGames selects which games appear: null shows all
 * non-cancelled games, true only ended ones, false only non-ended ones. The constructor sets up
 * the title, labels and visibility; Update re-reads the client data, filters, sorts and rebuilds
 * the rows. A title click flips IsExpanded and refreshes the icon, the list visibility and the
 * empty-state label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Classic.connection;
using Classic.connection.serverbackup;
using TalreLia.connection.clientserver;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using Microsoft.Maui.Controls;

namespace Classic.uiutils.delayedgames
{
    public class DelayedGamesListManager
    {
        public GridButton TitleLayout { get; }
        public CustomLabel NoDelayedGamesLabel { get; }
        public CustomStackLayout DelayedGamesListLayout { get; }
        
        /// <summary>
        /// Null when there is no online client, and callers use null-checks or ?. accordingly.
        /// </summary>
        private static ClassicClient Client => (ClassicClient)BasePage.OnlineClient;
        
        /// <summary>
        /// On non-mobile platforms 10 converts to a uniform 10 margin on every side.
        /// </summary>
        public static Thickness DelayedGamesLayoutMargin => PlatformTool.IsMobile ? default(Thickness) : 10;
        public static Thickness DelayedGamesEndedLayoutMargin => new Thickness(0, 10, 0, 0);
        
        private bool IsExpanded { get; set; }
        /// <summary>
        /// A tri-state filter: null means all games, true means ended only, false means in progress
        /// only.
        /// </summary>
        private bool? EndedGames { get; }

        public DelayedGamesListManager(GridButton titleLayout, CustomLabel noDelayedGamesLabel, 
            CustomStackLayout delayedGamesListLayout, bool? endedGames)
        {
            TitleLayout = titleLayout;
            NoDelayedGamesLabel = noDelayedGamesLabel;
            DelayedGamesListLayout = delayedGamesListLayout;
            EndedGames = endedGames;
            // null gives true, true gives false, and false gives true, so only the ended-games
            // list starts collapsed.
            IsExpanded = !endedGames ?? true;
            
            // IsExpanded has to be set first, because the expand icon and the list visibility both
            // read it.
            InitTitleLayout();
            InitLabels();
            UpdateListVisibility();
        }

        private void UpdateListVisibility()
        {
            DelayedGamesListLayout.IsVisible = IsExpanded;
        }

        private void InitTitleLayout()
        {
            // The title is optional; without it there is no click handler, the title text and
            // icons are not set, and no row gets a shadow.
            if (TitleLayout != null)
            {
                TitleLayout.HeightRequest = PlatformTool.IsMobile ? 30 : 35;
                
                TitleLayout.Clicked += (sender, args) => TitleLayout_OnClicked();
            }

            UpdateTitleText();
            UpdateTitleIconImage();
            UpdateShrinkExpandIconImage();
        }

        private void UpdateTitleText()
        {
            // Relies on TitleLayout.Children[1] being a CustomStackLayout whose children are the
            // icon (0), the label (1) and the expand icon (2); any other structure makes the casts
            // throw.
            if (TitleLayout != null)
                ((CustomLabel)((CustomStackLayout)TitleLayout.Children[1]).Children[1]).Text = !EndedGames.HasValue
                    ? "Parties en différé"
                    : (EndedGames.Value ? "Parties en différé terminées" : "Parties en différé en cours");
        }

        private void UpdateTitleIconImage()
        {
            if (TitleLayout != null)
                ((CustomImage)((CustomStackLayout)TitleLayout.Children[1]).Children[0]).ImageSourceName =
                    !EndedGames.HasValue ? "dgs_icon" : (EndedGames.Value ? "ended_dgs_icon" : "dgs_icon");
        }

        private void UpdateShrinkExpandIconImage()
        {
            if (TitleLayout != null)
                ((CustomImage)((CustomStackLayout)TitleLayout.Children[1]).Children[2]).ImageSourceName =
                    IsExpanded ? (PlatformTool.IsMobile ? "mobile_dg_shrink_icon" : "dg_shrink_icon") : 
                        (PlatformTool.IsMobile ? "mobile_dg_expand_icon" : "dg_expand_icon");
        }

        private void TitleLayout_OnClicked()
        {
            IsExpanded = !IsExpanded;
            UpdateShrinkExpandIconImage();
            UpdateListVisibility();
            UpdateNoDelayedGamesText();
            
            // On mobile, the newly shown list is re-measured so that it takes its size after
            // expanding.
            if (PlatformTool.IsMobile && IsExpanded)
                ((IView)DelayedGamesListLayout).InvalidateMeasure();
        }

        private void InitLabels()
        {
            NoDelayedGamesLabel.UpdateFontFamily(TextTool.CustomFontWeight.REGULAR, true);

            if (PlatformTool.IsMobile)
            {
                if (TitleLayout != null)
                {
                    var titleLayoutLabel = (CustomLabel) ((CustomStackLayout)TitleLayout.Children[1]).Children[1];
                    titleLayoutLabel.FontSize = 17;
                    titleLayoutLabel.TextColor = Microsoft.Maui.Graphics.Colors.White;
                    titleLayoutLabel.Margin = default(Thickness);
                }
                
                NoDelayedGamesLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
                NoDelayedGamesLabel.FontSize = 15;
                NoDelayedGamesLabel.TextColor = Microsoft.Maui.Graphics.Colors.White;
                NoDelayedGamesLabel.Margin = default(Thickness);
            }
        }

        public void Update(int? currentMatchId = null)
        {
            var dgInfos = GetSortedDgInfos();
            
            // Here connection state comes from the Connector, whereas the parameterless overload
            // treats a non-local client as connected.
            UpdateNoDelayedGamesText(dgInfos.Any(), BasePage.Connector.IsOnlineClientConnected);
            UpdateDelayedGames(Client?.Id, dgInfos, currentMatchId);
        }

        private List<ClassicDgSimpleInfo> GetSortedDgInfos()
        {
            var dgInfos = Client != null ? Client.DelayedGamesInfo.Values.ToList() : new List<ClassicDgSimpleInfo>();
            
            // Cancelled games are always dropped. For example, with EndedGames false every ENDED
            // game is also removed, and with true everything not ENDED is.
            dgInfos.RemoveAll(match => match.State == MatchState.CANCELED || (EndedGames.HasValue && 
                (EndedGames.Value ? match.State != MatchState.ENDED : match.State == MatchState.ENDED)));
            
            dgInfos.Sort(new DgInfoComparator());
            return dgInfos;
        }

        private void UpdateNoDelayedGamesText()
        {
            var dgInfos = GetSortedDgInfos();
            UpdateNoDelayedGamesText(dgInfos.Any(), Client != null && !Client.IsLocal);
        }

        private void UpdateNoDelayedGamesText(bool isThereAnyDelayedGames, bool isOnlineConnected)
        {
            string text = "";
            
            // Being disconnected takes precedence over the empty-list message; the suffix follows
            // EndedGames.
            if (!isOnlineConnected)
                text = "Connectez-vous au serveur pour voir vos parties en différé" + 
                       (!EndedGames.HasValue ? "" : (EndedGames.Value ? " terminées" : " en cours"));
            else if (!isThereAnyDelayedGames)
                text = "Vous n'avez aucune partie en différé" + 
                       (!EndedGames.HasValue ? "" : (EndedGames.Value ? " terminée" : " en cours"));

            // The label is visible only while the list is expanded and either disconnected or
            // empty; otherwise its text is cleared.
            NoDelayedGamesLabel.IsVisible = IsExpanded && (!isThereAnyDelayedGames || !isOnlineConnected);
            NoDelayedGamesLabel.Text = text;
        }

        private void UpdateDelayedGames(string myId, IEnumerable<ClassicDgSimpleInfo> dgInfos, int? currentMatchId)
        {
            // Every Update discards all existing rows and rebuilds them from scratch in sorted
            // order.
            DelayedGamesListLayout.Children.Clear();
            
            foreach (var dgInfo in dgInfos)
            {
                var dgButton = new DelayedGameButton(myId, dgInfo);
                DelayedGamesListLayout.Children.Add(dgButton);
                // The row for currentMatchId is disabled; with no current match id, no row is
                // disabled on that account.
                dgButton.IsButtonEnabled = dgInfo.MatchId != currentMatchId && 
                                           dgInfo.State != MatchState.CANCELED;
                // Shadows are applied only when a title layout exists.
                if (TitleLayout != null)
                    BasePage.PlatformDependant.SetShadow(dgButton, false, 5, 16);
            }
        }

        private class DgInfoComparator : IComparer<ClassicDgSimpleInfo>
        {
            public int Compare(ClassicDgSimpleInfo info1, ClassicDgSimpleInfo info2)
            {
                var priority1 = MatchStateHelper.GetPriority(info1, Client?.Id);
                var priority2 = MatchStateHelper.GetPriority(info2, Client?.Id);
                
                // Higher priority sorts first, and ties put the newest StartTime first. For
                // example, priorities 2 and 1 give -(2.CompareTo(1)) = -1, so info1 comes before
                // info2.
                return priority1 == priority2 ? -info1.StartTime.CompareTo(info2.StartTime) : -priority1.CompareTo(priority2);
            }
        }
    }
}
