/*
 * A serializable collection of free training game results, specialising GameResults and
 * implementing IGameResults with no members of its own.
 */
using System;

namespace TalreLia.utils
{
    [Serializable]
    public class FreeTrainingGameResults : GameResults<FreeTrainingGameResult>, IGameResults
    {

    }
}
