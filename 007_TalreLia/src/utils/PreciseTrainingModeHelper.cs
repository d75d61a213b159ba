/*
 * Maps each PreciseTrainingMode to its French label. The two topping modes reuse ToppingModeHelper
 * labels so their names stay in step, and unlisted values throw ArgumentOutOfRangeException.
 */
using TalreLia.game;

namespace TalreLia.utils {
    public static class PreciseTrainingModeHelper {
        public static string GetDisplayName(PreciseTrainingMode trainingMode) {
            return trainingMode switch {
                PreciseTrainingMode.FREE_TRAINING => "Entraînement",
                PreciseTrainingMode.TALRELIA_TOPPING => ToppingModeHelper.GetDisplayName(ToppingMode.TALRELIA),
                PreciseTrainingMode.CLASSIC_TOPPING => ToppingModeHelper.GetDisplayName(ToppingMode.CLASSIC),
                PreciseTrainingMode.CLASSIC => "Classique",

                _ => throw new System.ArgumentOutOfRangeException(nameof(trainingMode), trainingMode, null)
            };
        }
    }
}
