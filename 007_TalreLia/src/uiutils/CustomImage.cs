/*
 * Image that takes a bare resource name, loads the matching .png file and re-raises every property
 * change through its own SourcePropertyChanged event. A static helper waits one second on the UI
 * thread and then shows an OK dialog on the current page, asking the user to reinstall because
 * required files seem to be absent.
 */
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TalreLia.uiutils;

public class CustomImage : Microsoft.Maui.Controls.Image
{
    private string imageSourceName;
    private static BasePage BasePage => PlatformDependant.CurrentPage;

    public string ImageSourceName
    {
        get { return imageSourceName; }
        set
        {
            // An equal name returns early, so the source is not reloaded and no change event
            // fires.
            if (imageSourceName != value)
            {
                imageSourceName = value;
                Source = $"{value}.png";
                OnPropertyChanged(nameof(ImageSourceName));
            }
        }
    }

    public static void DisplayDelayedErrorDialog()
    {
        DelayTool.DelayUiThreadAction(1000, () =>
        {
            BasePage.ShowDialog(BaseOkDialog.NewInstance(BasePage,
                "Certains fichiers nécessaires au bon fonctionnement de TalreLia semblent manquer, probablement dû à un problème lors de l'installation.\n" +
                "Merci de réinstaller TalreLia, et contactez support@jeu-assistance.example si le problème persiste.", "install_problem_dialog", true));
        });
    }

    public event PropertyChangedEventHandler SourcePropertyChanged;

    protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        SourcePropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
