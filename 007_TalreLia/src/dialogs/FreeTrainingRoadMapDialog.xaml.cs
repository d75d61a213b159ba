/*
 * Builds the free-training road map dialog over a stored TrainingMovesHistory under a fixed dialog
 * identifier. It supplies RoadMapItemLayout through the base class's CreateRoadMapItemLayout hook.
 */
using TalreLia.templates;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace TalreLia.dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FreeTrainingRoadMapDialog : RoadMapDialog, IRoadMapDialog
    {
        public FreeTrainingRoadMapDialog(TrainingMovesHistory storedMovesHistory) : base(storedMovesHistory, "free_training_road_map_dialog")
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the RoadMapDialog base type after calling Init and then AdjustSize, in the same
        /// order as the other dialog factories.
        /// </summary>
        public static RoadMapDialog NewInstance(TrainingMovesHistory storedMovesHistory)
        {
            FreeTrainingRoadMapDialog dialog = new FreeTrainingRoadMapDialog(storedMovesHistory);
            dialog.Init();
            dialog.AdjustSize();
            return dialog;
        }

        protected override RoadMapItemLayout CreateRoadMapItemLayout()
        {
            // Supplies a plain RoadMapItemLayout with no free-training customisation.
            return new RoadMapItemLayout();
        }
    }
}
