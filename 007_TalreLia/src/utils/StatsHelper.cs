/*
 * Queries the stored topping and free-training game results and turns the matching ones into score
 * containers for statistics. Each query reads the results through GameResultsHelper and keeps
 * those matching the filters in a ToppingContainer or TrainingContainer. Null settings or a null
 * joker flag leave that filter off, and a penalty of -1 does the same. Results with no usable
 * score are skipped. The best-score queries can leave out the most recent qualifying game so a new
 * result can be compared with the previous record. The two cleaning methods rewrite the stored
 * results, keeping only valid entries.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLia.game;
using TalreLia.pages;

namespace TalreLia.utils;

public static class StatsHelper {
	/// <summary>
	/// Chooses the classic topping value to minimize: the average time per round (the default when
	/// null) or the total time.
	/// </summary>
	public enum ClassicToppingSortingType {
		AVERAGE_TIME,
		TOTAL_TIME
	}

	/// <summary>
	/// Chooses the free-training ranking: highest percentage of the maximum score (the default when
	/// null) or the smallest number of points missed.
	/// </summary>
	public enum TrainingSortingType {
		PERCENTAGE,
		NEGATIVE
	}

	/// <summary>
	/// Counts the qualifying results of both topping modes and of free training, each queried with
	/// null settings, -1 numbers and the ADULT level.
	/// </summary>
	public static int PlayedGamesNumber {
		get {
			ToppingContainer toppingClassicContainer = new ToppingContainer(null, null, null,
				-1, VocLevel.ADULT, ToppingMode.CLASSIC, -1);
			ToppingContainer toppingTalreliaContainer = new ToppingContainer(null, null, null,
				-1, VocLevel.ADULT, ToppingMode.TALRELIA, -1);
			TrainingContainer freeTrainingTrainingContainer = new TrainingContainer(null, null, null,
				-1, VocLevel.ADULT);
			return GetToppingResultContainers(toppingClassicContainer).Count +
			       GetToppingResultContainers(toppingTalreliaContainer).Count +
			       GetFreeTrainingResultContainers(freeTrainingTrainingContainer).Count;
		}
	}

	/// <summary>
	/// A result must match the mode, settings and joker flag. The penalty filter applies only in
	/// classic mode. TalreLia results need a positive average score, and classic results need an
	/// average time above 0 and below the round time in milliseconds (RoundTime 60 allows up to
	/// 59999).
	/// </summary>
	static List<ToppingGameScoreContainer> GetToppingResultContainers(ToppingContainer toppingContainer) {
		List<ToppingGameScoreContainer> planetStatContainers = new List<ToppingGameScoreContainer>();

		ToppingGameResults toppingGameResults =
			GameResultsHelper.GetGameResults<ToppingGameResults>(TrainingMode.TOPPING);
		if (toppingGameResults != null) {
			ToppingMode toppingMode = toppingContainer.ToppingMode;
			DuplicateTimeSettings timeSettings = toppingContainer.TimeSettings;
			GameSettings gameSettings = toppingContainer.GameSettings;
			bool? isJokerGame = toppingContainer.IsJokerGame;
			int penaltySec = toppingContainer.PenaltySec;
			// A penalty of -1 disables the filter, 0 asks for games without penalty and any
			// positive value asks for games with one.
			bool? isPenaltyGame = penaltySec > -1 ? penaltySec > 0 : null;
			bool isTalreliaMode = toppingMode == ToppingMode.TALRELIA;

			foreach (ToppingGameResult toppingGameResult in toppingGameResults) {
				if (toppingGameResult.ToppingMode == toppingMode) {
					if (timeSettings == null || toppingGameResult.DuplicateTimeSettings.Equals(timeSettings, false)) {
						if (gameSettings == null || toppingGameResult.GameSettings.Equals(gameSettings, true)) {
							if (isJokerGame != null && toppingGameResult.IsJokerGame != isJokerGame) {
								continue;
							}

							if (!isTalreliaMode && isPenaltyGame != null &&
							    toppingGameResult.IsPenaltyEnabled != isPenaltyGame) {
								continue;
							}

							if ((isTalreliaMode && toppingGameResult.AverageToppingScore > 0) ||
							    (!isTalreliaMode && toppingGameResult.AverageTimeMs > 0 &&
							     toppingGameResult.AverageTimeMs <
							     toppingGameResult.DuplicateTimeSettings.RoundTime * 1000)) {
								ToppingGameScoreContainer planetStatContainer = isTalreliaMode
									? new TalreLiaToppingGameScoreContainer(toppingGameResult.GameSettings,
										toppingGameResult.DuplicateTimeSettings, toppingGameResult.EndGameTime,
										toppingGameResult.AverageToppingScore)
									: new ClassicToppingGameScoreContainer(toppingGameResult.GameSettings,
										toppingGameResult.DuplicateTimeSettings, toppingGameResult.EndGameTime,
										(long)float.Round(toppingGameResult.AverageTimeMs), toppingGameResult.TotalTimeMs);
								planetStatContainers.Add(planetStatContainer);
							}
						}
					}
				}
			}
		}

		return planetStatContainers;
	}

	/// <summary>
	/// Returns the best matching result, or null when none qualifies. When includingLastOne is
	/// false, a first pass finds the latest EndGameTime among qualifying results, and the second
	/// pass then accepts only strictly earlier games. This drops every game that ended at that time
	/// and gives the record before the last game. Results whose EndGameTime is in excludedDates are
	/// skipped as well.
	/// </summary>
	public static ToppingGameScoreContainer GetToppingBestScoreContainer(ToppingContainer toppingContainer,
		bool includingLastOne, ClassicToppingSortingType? sortingType = null, params long[] excludedDates) {
		ToppingGameScoreContainer toppingGameScoreContainer = null;

		ToppingGameResults toppingGameResults =
			GameResultsHelper.GetGameResults<ToppingGameResults>(TrainingMode.TOPPING);
		if (toppingGameResults != null) {
			ToppingMode toppingMode = toppingContainer.ToppingMode;
			DuplicateTimeSettings timeSettings = toppingContainer.TimeSettings;
			GameSettings gameSettings = toppingContainer.GameSettings;
			bool? isJokerGame = toppingContainer.IsJokerGame;
			int penaltySec = toppingContainer.PenaltySec;
			bool? isPenaltyGame = penaltySec > -1 ? penaltySec > 0 : null;
			bool isTalreliaMode = toppingMode == ToppingMode.TALRELIA;

			// Stays -1 when no result qualifies, so with includingLastOne false nothing passes the
			// strict EndGameTime test and null is returned.
			long lastGameDate = -1;
			if (!includingLastOne) {
				foreach (ToppingGameResult toppingGameResult in toppingGameResults) {
					if (toppingGameResult.ToppingMode == toppingMode) {
						if (timeSettings == null || toppingGameResult.DuplicateTimeSettings.Equals(timeSettings, false)) {
							if (gameSettings == null || toppingGameResult.GameSettings.Equals(gameSettings, true)) {
								if (isJokerGame != null && toppingGameResult.IsJokerGame != isJokerGame) {
									continue;
								}

								if (!isTalreliaMode && isPenaltyGame != null &&
								    toppingGameResult.IsPenaltyEnabled != isPenaltyGame) {
									continue;
								}

								if ((isTalreliaMode && toppingGameResult.AverageToppingScore > 0) ||
								    (!isTalreliaMode && toppingGameResult.AverageTimeMs > 0 &&
								     toppingGameResult.AverageTimeMs <
								     toppingGameResult.DuplicateTimeSettings.RoundTime * 1000)) {
									lastGameDate = long.Max(toppingGameResult.EndGameTime, lastGameDate);
								}
							}
						}
					}
				}
			}

			// Higher is better in the talrelia mode and lower is better in classic, hence these
			// starting values.
			float value = isTalreliaMode ? -1 : float.MaxValue;
			ToppingGameResult relatedTopScore = null;
			foreach (ToppingGameResult toppingGameResult in toppingGameResults) {
				if (toppingGameResult.ToppingMode != toppingMode) {
					continue;
				}

				if (timeSettings != null && !toppingGameResult.DuplicateTimeSettings.Equals(timeSettings, false)) {
					continue;
				}

				if (gameSettings != null && !toppingGameResult.GameSettings.Equals(gameSettings, true)) {
					continue;
				}

				if (isJokerGame != null && toppingGameResult.IsJokerGame != isJokerGame) {
					continue;
				}

				if (!isTalreliaMode && isPenaltyGame != null &&
				    toppingGameResult.IsPenaltyEnabled != isPenaltyGame) {
					continue;
				}

				if ((isTalreliaMode && toppingGameResult.AverageToppingScore <= 0) ||
				    (!isTalreliaMode && (toppingGameResult.AverageTimeMs <= 0 ||
				     toppingGameResult.AverageTimeMs >=
				     toppingGameResult.DuplicateTimeSettings.RoundTime * 1000))) {
					continue;
				}

				// Strict comparison: with includingLastOne false, a game ending at exactly
				// lastGameDate is never a candidate.
				if (includingLastOne || toppingGameResult.EndGameTime < lastGameDate) {
					if (excludedDates != null && excludedDates.Contains(toppingGameResult.EndGameTime)) {
						continue;
					}

					float currentValue;
					// TalreLia mode always ranks by AverageToppingScore whatever sortingType says.
					// Classic ranks by average time unless TOTAL_TIME is asked for.
					if (!isTalreliaMode && sortingType is null or StatsHelper.ClassicToppingSortingType.AVERAGE_TIME) {
						currentValue = toppingGameResult.AverageTimeMs;
					} else {
						currentValue = !isTalreliaMode
							? toppingGameResult.TotalTimeMs
							: toppingGameResult.AverageToppingScore;
					}

					// Strict comparisons keep the first of several equal values in enumeration
					// order.
					if (isTalreliaMode && currentValue > value || !isTalreliaMode && currentValue < value) {
						value = currentValue;
						relatedTopScore = toppingGameResult;
					}
				}
			}

			if (relatedTopScore != null) {
				toppingGameScoreContainer = isTalreliaMode
					? new TalreLiaToppingGameScoreContainer(relatedTopScore.GameSettings,
						relatedTopScore.DuplicateTimeSettings, relatedTopScore.EndGameTime,
						relatedTopScore.AverageToppingScore)
					: new ClassicToppingGameScoreContainer(relatedTopScore.GameSettings,
						relatedTopScore.DuplicateTimeSettings, relatedTopScore.EndGameTime,
						(long)float.Round(relatedTopScore.AverageTimeMs), relatedTopScore.TotalTimeMs);
			}
		}

		return toppingGameScoreContainer;
	}

	/// <summary>
	/// Reads with an empty collection as the fallback, keeps only results whose IsValid is true and
	/// stores the filtered list back for the topping mode.
	/// </summary>
	public static void CleanToppingGameResults() {
		ToppingGameResults toppingGameResults =
			GameResultsHelper.GetGameResults<ToppingGameResults>(TrainingMode.TOPPING,
				new ToppingGameResults());
		ToppingGameResults filteredToppingGameResults = new ToppingGameResults();
		foreach (ToppingGameResult toppingGameResult in toppingGameResults) {
			if (toppingGameResult.IsValid) {
				filteredToppingGameResults.Add(toppingGameResult);
			}
		}

		TrainingPage.StoreGameResults(filteredToppingGameResults, TrainingMode.TOPPING);
	}

	/// <summary>
	/// Same filtering as the topping cleanup, applied to free-training results and stored back
	/// under FREE_TRAINING.
	/// </summary>
	public static void CleanFreeTrainingGameResults() {
		FreeTrainingGameResults freeTrainingGameResult =
			GameResultsHelper.GetGameResults<FreeTrainingGameResults>(TrainingMode.FREE_TRAINING,
				new FreeTrainingGameResults());
		FreeTrainingGameResults filteredToppingGameResults = new FreeTrainingGameResults();
		foreach (FreeTrainingGameResult toppingGameResult in freeTrainingGameResult) {
			if (toppingGameResult.IsValid) {
				filteredToppingGameResults.Add(toppingGameResult);
			}
		}

		TrainingPage.StoreGameResults(filteredToppingGameResults, TrainingMode.FREE_TRAINING);
	}

	/// <summary>
	/// Skips games whose letters were chosen by the player (HaveLettersBeenSelected) and games with
	/// no positive user score. The other filters match the topping queries, except there is no mode
	/// or penalty filter.
	/// </summary>
	public static List<FreeTrainingGameScoreContainer> GetFreeTrainingResultContainers(TrainingContainer
		trainingContainer) {
		List<FreeTrainingGameScoreContainer> containers = new List<FreeTrainingGameScoreContainer>();

		FreeTrainingGameResults freeTrainingGameResults =
			GameResultsHelper.GetGameResults<FreeTrainingGameResults>(TrainingMode.FREE_TRAINING);
		if (freeTrainingGameResults != null) {
			DuplicateTimeSettings timeSettings = trainingContainer.TimeSettings;
			GameSettings gameSettings = trainingContainer.GameSettings;
			bool? isJokerGame = trainingContainer.IsJokerGame;

			foreach (FreeTrainingGameResult freeTrainingGameResult in freeTrainingGameResults) {
				if (freeTrainingGameResult.HaveLettersBeenSelected) {
					continue;
				}

				if (timeSettings != null && !freeTrainingGameResult.DuplicateTimeSettings.Equals(timeSettings, false)) {
					continue;
				}

				if (gameSettings != null && !freeTrainingGameResult.GameSettings.Equals(gameSettings, true)) {
					continue;
				}

				if (isJokerGame != null && freeTrainingGameResult.IsJokerGame != isJokerGame) {
					continue;
				}

				if (freeTrainingGameResult.UserScore > 0) {
					FreeTrainingGameScoreContainer planetStatContainer = new
						FreeTrainingGameScoreContainer(freeTrainingGameResult.GameSettings,
							freeTrainingGameResult.DuplicateTimeSettings, freeTrainingGameResult.EndGameTime,
							freeTrainingGameResult.MaxScore, freeTrainingGameResult.UserScore);
					containers.Add(planetStatContainer);
				}
			}
		}

		return containers;
	}

	/// <summary>
	/// Uses the same two-pass scheme as GetToppingBestScoreContainer to optionally leave out the
	/// latest qualifying game. PERCENTAGE keeps the highest 100 * UserScore / MaxScore, so 45 of 60
	/// scores 75. NEGATIVE keeps the lowest MaxScore - UserScore, so that game scores 15.
	/// </summary>
	public static FreeTrainingGameScoreContainer GetFreeTrainingBestScoreContainer(
		TrainingContainer trainingContainer,
		bool includingLastOne, TrainingSortingType? trainingSortingType = null,
		params long[] excludedDates) {
		FreeTrainingGameScoreContainer freeTrainingGameScoreContainer = null;

		FreeTrainingGameResults freeTrainingGameResults =
			GameResultsHelper.GetGameResults<FreeTrainingGameResults>(TrainingMode.FREE_TRAINING);
		if (freeTrainingGameResults != null) {
			DuplicateTimeSettings timeSettings = trainingContainer.TimeSettings;
			GameSettings gameSettings = trainingContainer.GameSettings;
			bool? isJokerGame = trainingContainer.IsJokerGame;

			long lastGameDate = -1;
			if (!includingLastOne) {
				foreach (FreeTrainingGameResult freeTrainingGameResult in freeTrainingGameResults) {
					if (freeTrainingGameResult.HaveLettersBeenSelected) {
						continue;
					}

					if (timeSettings != null &&
					    !freeTrainingGameResult.DuplicateTimeSettings.Equals(timeSettings, false)) {
						continue;
					}

					if (gameSettings != null && !freeTrainingGameResult.GameSettings.Equals(gameSettings, true)) {
						continue;
					}

					if (isJokerGame != null && freeTrainingGameResult.IsJokerGame != isJokerGame) {
						continue;
					}

					if (freeTrainingGameResult.UserScore > 0) {
						lastGameDate = long.Max(freeTrainingGameResult.EndGameTime, lastGameDate);
					}
				}
			}

			bool isMaxScore = trainingSortingType is null or TrainingSortingType.PERCENTAGE;

			// The start value loses to any real candidate: a percentage is above -1 once UserScore
			// is positive, and a points gap is below int.MaxValue.
			float value = isMaxScore ? -1 : int.MaxValue;
			FreeTrainingGameResult relatedTopScore = null;
			foreach (FreeTrainingGameResult freeTrainingGameResult in freeTrainingGameResults) {
				if (freeTrainingGameResult.HaveLettersBeenSelected) {
					continue;
				}

				if (timeSettings != null && !freeTrainingGameResult.DuplicateTimeSettings.Equals(timeSettings, false)) {
					continue;
				}

				if (gameSettings != null && !freeTrainingGameResult.GameSettings.Equals(gameSettings, true)) {
					continue;
				}

				if (isJokerGame != null && freeTrainingGameResult.IsJokerGame != isJokerGame) {
					continue;
				}

				if (freeTrainingGameResult.UserScore <= 0) {
					continue;
				}

				if (includingLastOne || freeTrainingGameResult.EndGameTime < lastGameDate) {
					if (excludedDates != null && excludedDates.Contains(freeTrainingGameResult.EndGameTime)) {
						continue;
					}

					float currentValue = isMaxScore
						? 100 * freeTrainingGameResult.UserScore / (float)freeTrainingGameResult.MaxScore
						: freeTrainingGameResult.MaxScore - freeTrainingGameResult.UserScore;

					if (isMaxScore && currentValue > value || !isMaxScore && currentValue < value) {
						value = currentValue;
						relatedTopScore = freeTrainingGameResult;
					}
				}
			}

			if (relatedTopScore != null) {
				freeTrainingGameScoreContainer = new FreeTrainingGameScoreContainer(relatedTopScore.GameSettings,
					relatedTopScore.DuplicateTimeSettings, relatedTopScore.EndGameTime, relatedTopScore.MaxScore,
					relatedTopScore.UserScore);
			}
		}

		return freeTrainingGameScoreContainer;
	}
}
