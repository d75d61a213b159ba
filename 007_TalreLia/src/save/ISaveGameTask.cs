/*
 * Lists the parts of a game that can be saved, and declares a save task that takes the user's word
 * index through Run or DoInBackgroundAsync.
 */
namespace TalreLia.save;

public enum WhatToStoreFlag
{
	BOARD_LETTERS,
	LAST_HISTORY_MOVE_HAND_LETTERS,
	LAST_HISTORY_MOVE_WORDS_LIST,
	LAST_HISTORY_MOVE_CHOSEN_WORD_INDEX,
	HAND_LETTERS,
	MAX_SCORE,
	MOVES_NUMBER,
	USER_SCORE,
	USER_WORD_INDEX,
	MOVES_HISTORY,
	GAME_REPLAY_FILEPATH
}

public interface ISaveGameTask
{

    public void Run(int userWordIndex);

    public void DoInBackgroundAsync(int userWordIndex);

}
