/*
 * Saves, loads and removes a classic game through the shared storer base, supplying the preference
 * keys and the storage object it creates.
 */
using Classic.pages;
using Classic.utils;
using TalreLia.board;
using TalreLia.save;
using TalreLia.tools;
using System.Collections.Generic;

namespace Classic.save
{
    public class ClassicGameStorer : GameStorer<ClassicPage, ClassicMovesHistory, ClassicStoredMoveResult, ClassicGameStorage>
    {
        /// <summary>
        /// Preference keys under which each saved piece is written; renaming one means a game saved
        /// under the old key is no longer found by that key.
        /// </summary>
        protected override string StoreBoardLettersKey { get { return "store_training_plate_letters_key"; } }
        protected override string StoreLastHistoryMoveHandLettersKey { get { return "store_training_last_history_move_hand_letters_key"; } }
        protected override string StoreHandLettersKey { get { return "store_training_hand_letters_key"; } }
        protected override string StoreMovesNumberKey { get { return "store_training_moves_number_key"; } }
        protected override string StoreOdsNumKey { get { return "store_training_ods_num_key"; } }
        protected override string StoreUserScoreKey { get { return "store_training_user_score_key"; } }
        protected override string StoreMovesHistoryKey { get { return "store_moves_history_key"; } }

        /// <summary>
        /// Entry point that needs no page or storer instance: it builds a throwaway storer and uses
        /// the shared preferences helper from BasePage.
        /// </summary>
        public static void RemoveStoredGame()
        {
            new ClassicGameStorer().RemoveStoredGame(TalreLia.pages.BasePage.PreferencesHelper);
        }

        /// <summary>
        /// Passes straight through to the base implementation, as do LoadGame and RemoveStoredGame
        /// below.
        /// </summary>
        public override void SaveGame(PreferencesHelper preferencesHelper, ClassicPage classicPage, ISet<WhatToStoreFlag> whatToStore)
        {
            base.SaveGame(preferencesHelper, classicPage, whatToStore);
        }

        public override ClassicGameStorage LoadGame(PreferencesHelper preferencesHelper)
        {
            return base.LoadGame(preferencesHelper);
        }

        /// <summary>
        /// Returns a new, empty storage on each call.
        /// </summary>
        protected override ClassicGameStorage CreateGameStorage()
        {
            return new ClassicGameStorage();
        }

        public override void RemoveStoredGame(PreferencesHelper preferencesHelper)
        {
            base.RemoveStoredGame(preferencesHelper);
        }
    }
}
