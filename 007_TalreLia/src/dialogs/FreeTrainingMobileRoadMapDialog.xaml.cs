/*
 * Creates the free-training road map dialog on top of the mobile road map dialog base, passing the
 * stored moves history and the "free_training_road_map_dialog" key; the factory builds it, then
 * calls Init before AdjustSize.
 */
using TalreLia.pages;
using TalreLia.templates;
using TalreLia.utils;
namespace TalreLia.dialogs;
public partial class FreeTrainingMobileRoadMapDialog : MobileRoadMapDialog, IRoadMapDialog
{
    public FreeTrainingMobileRoadMapDialog(FreeTrainingMovesHistory storedMovesHistory) : base(storedMovesHistory, "free_training_road_map_dialog")
    {
        InitializeComponent();
    }

    public static new MobileRoadMapDialog NewInstance(BasePage basePage, FreeTrainingMovesHistory storedMovesHistory)
    {
        var dialog = new FreeTrainingMobileRoadMapDialog(storedMovesHistory);
        dialog.Init();
        dialog.AdjustSize();
        return dialog;
    }

    /// <summary>
    /// Gives the base class a default RoadMapItemLayout with no extra setup.
    /// </summary>
    protected override RoadMapItemLayout CreateRoadMapItemLayout()
    {
        return new RoadMapItemLayout();
    }
}
