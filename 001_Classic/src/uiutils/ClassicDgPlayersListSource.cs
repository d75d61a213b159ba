/*
 * Observable list that holds one view model per given online player, in the same order. It is
 * filled once through the factory method.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Classic.connection;

namespace Classic.uiutils
{
    public class ClassicDgPlayersListSource : ObservableCollection<ClassicDgPlayersListViewItemViewModel>
    {
        private ClassicDgPlayersListSource(List<ClassicOnlinePlayer> players) 
        {
            Players = players;
        }

        private List<ClassicOnlinePlayer> Players { get; }

        /// <summary>
        /// The constructor is private, so this is the only way to get an instance, and Init runs
        /// only after the player list is stored.
        /// </summary>
        public static ClassicDgPlayersListSource NewInstance(List<ClassicOnlinePlayer> players)
        {
            var instance = new ClassicDgPlayersListSource(players);
            instance.Init();
            return instance;
        }

        private void Init()
        {
            foreach (var player in Players)
            {
                Add(new ClassicDgPlayersListViewItemViewModel
                {
                    Player = player
                });
            }
        }
    }
}
