/*
 * Enumerations for a board's play state and for how letters are pulled.
 */
namespace TalreLia.board;

public enum State { IDLE, TOURNAMENT_BETWEEN_ROUNDS, SEARCHING_FOR_WORD, WORD_VALIDATED, GAME_ENDED }
public enum LettersPullMode { DUPLICATE, NO_RULE }
