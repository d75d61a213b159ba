/*
 * A serializable collection of topping game results with no members of its own.
 */
using System;
using TalreLia.game;

namespace TalreLia.utils
{
    [Serializable]
    public class NewToppingGameResults : NewOverallGameResults<NewToppingGameResult>
    {
    }
}
