/*
 * Maps each training mode to its French label for display. An unknown value calls
 * AssertTool.ShouldNotBeCalled and, if execution continues, returns null, so callers must cope
 * with a null label.
 */
using TalreLia.tools;

namespace TalreLia.utils
{
    public static class TrainingModeHelper
    {
        public static string GetDisplayName(TrainingMode trainingMode)
        {
            switch (trainingMode)
            {
                case TrainingMode.FREE_TRAINING:
                    return "Entraînement";
                case TrainingMode.TOPPING:
                    return "Topping";
                case TrainingMode.CLASSIC:
                    return "Classique";
                default:
                    AssertTool.ShouldNotBeCalled();
                    return null;
            }
        }
    }
}
