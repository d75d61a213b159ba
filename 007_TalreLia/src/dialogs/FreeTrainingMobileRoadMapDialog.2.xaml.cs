namespace TalreLia.dialogs;

public partial class FreeTrainingMobileRoadMapDialog : MobileRoadMapDialog, IRoadMapDialog
{
}
