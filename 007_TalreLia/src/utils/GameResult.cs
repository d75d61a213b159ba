/*
 * Defines the saved form of finished games and how they are loaded from disk. GameResult holds the
 * data shared by every result type under fixed snake_case JSON names. GameResults<T> is a
 * list-backed collection serialized as a single "game_results" array. GameResultsHelper reads one
 * file per TrainingMode and decompresses its text with ZipStrTool before deserializing it with
 * Json.NET.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using Newtonsoft.Json;

namespace TalreLia.utils
{
    [Serializable]
    public abstract class GameResult
    {
        protected GameResult(GameSettings gameSettings, bool isJokerGame,
            DuplicateTimeSettings timeSettings, long endGameTime, int userScore,
            int maxScore, int roundsNumber, int playedRoundsNumber,
            bool haveLettersBeenSelected)
        {
            GameSettings = gameSettings;
            IsJokerGame = isJokerGame;
            DuplicateTimeSettings = timeSettings;
            EndGameTime = endGameTime;
            UserScore = userScore;
            MaxScore = maxScore;
            RoundsNumber = roundsNumber;
            PlayedRoundsNumber = playedRoundsNumber;
            HaveLettersBeenSelected = haveLettersBeenSelected;
        }

        [JsonProperty("game_settings")] public GameSettings GameSettings { get; set; }
        [JsonProperty("is_joker_game")] public bool IsJokerGame { get; set; }

        [JsonProperty("time_settings")] public DuplicateTimeSettings DuplicateTimeSettings { get; set; }

        [JsonProperty("end_game_time")] public long EndGameTime { get; set; }
        [JsonProperty("user_score")] public int UserScore { get; set; }
        [JsonProperty("max_score")] public int MaxScore { get; set; }
        [JsonProperty("rounds_number")] public int RoundsNumber { get; set; }

        [JsonProperty("have_letters_been_selected")]
        public bool HaveLettersBeenSelected { get; set; }

        [JsonProperty("played_rounds_number")] public int PlayedRoundsNumber { get; set; }

        /// <summary>
        /// This is computed rather than stored. A result lacking either settings object is not
        /// valid.
        /// </summary>
        [JsonIgnore]
        public bool IsValid => GameSettings != null && DuplicateTimeSettings != null;
    }

    [Serializable]
    public class GameResults<T> : ICollection<T> where T : GameResult
    {
        public GameResults()
        {
            // The list starts empty so Add and enumeration work on a new instance before any data
            // is loaded.
            GameResultsList = new List<T>();
        }

        /// <summary>
        /// Every ICollection member of this class delegates to this list.
        /// </summary>
        [JsonProperty("game_results")] public List<T> GameResultsList { get; set; }

        public IEnumerator<T> GetEnumerator()
        {
            return GameResultsList.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(T gameResult)
        {
            GameResultsList.Add(gameResult);
        }

        public void Clear()
        {
            GameResultsList.Clear();
        }

        public bool Contains(T solution)
        {
            return GameResultsList.Contains(solution);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            GameResultsList.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Count and IsReadOnly are derived and kept out of JSON, so only the list is written.
        /// </summary>
        [JsonIgnore] public int Count => GameResultsList.Count;

        [JsonIgnore] public bool IsReadOnly => false;

        public bool Remove(T solution)
        {
            return GameResultsList.Remove(solution);
        }
        /// <summary>
        /// This accepts the base type and casts it to T, so a GameResult of another subclass throws
        /// InvalidCastException. When the argument is statically typed as T, the Add(T) overload is
        /// chosen instead.
        /// </summary>
        public void Add(GameResult gameResult)
        {
            GameResultsList.Add((T)gameResult);
        }
        public void RemoveAt(int index)
        {
            GameResultsList.RemoveAt(index);
        }
    }

    public static class GameResultsHelper
    {
        /// <summary>
        /// Returns defaultValue when the save folder or results file is missing, when the file text
        /// is empty or blank, or when decompression or deserialization throws. In that last case
        /// the exception is logged, not rethrown. The stored text is compressed and must pass
        /// through ZipStrTool.UncompressString before JSON parsing.
        /// </summary>
        public static T GetGameResults<T>(TrainingMode trainingMode, T defaultValue = default)
        {
            var res = defaultValue;
            if (FileTool.DoesFolderExist(FileTool.SaveFolder))
            {
                var gameResultsFilePath = BasePage.FileTool.GetResultsSaveFilePath(trainingMode);

                if (FileTool.DoesFileExist(gameResultsFilePath))
                {
                    var gameResultsData = FileTool.ReadFile(gameResultsFilePath);
                    if (!string.IsNullOrWhiteSpace(gameResultsData))
                    {
                        try
                        {
                            res = JsonConvert.DeserializeObject<T>(
                                ZipStrTool.UncompressString(gameResultsData)
                            );
                        }
                        catch (Exception ex)
                        {
                            Logger.Log("GetGameResults ERROR: " + ex);
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Deletes the file that GetGameResults reads for the same mode, without checking the save
        /// folder first.
        /// </summary>
        public static void DeleteGameResults(TrainingMode trainingMode)
        {
            var gameResultsFilePath = BasePage.FileTool.GetResultsSaveFilePath(trainingMode);
            FileTool.TryDeleteFile(gameResultsFilePath);
        }
    }
}
