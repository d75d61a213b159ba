/*
 * A serializable collection of free-training game results with no members of its own.
 */
using System;

namespace TalreLia.utils
{
    [Serializable]
    public class NewFreeTrainingGameResults : NewOverallGameResults<NewFreeTrainingGameResult>
    {
    }
}
