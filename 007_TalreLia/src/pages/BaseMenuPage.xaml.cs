/*
 * Abstract base for menu pages that load saved games and open training pages. ShowLoadGameDialog
 * opens a progress dialog. GameLoaded or GameLoadingFailed then closes it, and a failure also
 * shows an error dialog. LoadTrainingGamePage picks the page for the training mode, and LoadPage
 * pushes it onto the navigation stack, running PageLoadedAction on the UI thread once the push
 * finishes. IsClicking is reset when the page appears and when the error dialog is acknowledged.
 */
using TalreLia.connection.clientserver;
using TalreLia.dialogs;
using TalreLia.save;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui.Graphics;
using System;

namespace TalreLia.pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public abstract partial class BaseMenuPage : BasePage, ILoadingGamePage
{

    protected BaseMenuPage()
    {
        InitializeComponent();
    }
    
    public bool IsClicking { get; protected set; }

    /// <summary>
    /// Null until ShowLoadGameDialog first runs, so hiding before then does nothing; each call
    /// replaces the stored dialog.
    /// </summary>
    private ProgressDialog LoadGameProgressDialog { get; set; }

    public void ShowLoadGameDialog()
    {
        LoadGameProgressDialog = ProgressDialog.NewInstance(this, "Chargement", "Veuillez patienter pendant le chargement du jeu...", "load_game_progress_dialog");
        ShowDialog(LoadGameProgressDialog);
    }

    protected void HideLoadGameDialog(BasePage page)
    {
        LoadGameProgressDialog?.Dismiss(page);
    }

    /// <summary>
    /// The rooms the server lists go to the join dialog, if it is open.
    /// </summary>
    public override void RoomsListMessageReceived(List<GameRoomTransfer> roomsList)
    {
        (FindDialogById(JoinRoomDialog.DIALOG_ID) as JoinRoomDialog)?.Update(roomsList);
    }

    public virtual void GameLoaded(IGameStorage gameStorage, TrainingMode mode)
    {
        // On Android this method leaves the progress dialog open.
        if (!PlatformTool.IsAndroid)
        {
            HideLoadGameDialog(this);
        }
    }

    protected void LoadTrainingGamePage(IGameStorage gameStorage, TrainingMode mode)
    {
        // Any mode other than these two opens no page.
        switch (mode)
        {
            case TrainingMode.FREE_TRAINING:
                LoadPage(new FreeTrainingPage { BindingContext = gameStorage });
                break;
            case TrainingMode.TOPPING:
                LoadPage(new ToppingPage { BindingContext = gameStorage });
                break;
        }
    }

    public void GameLoadingFailed()
    {
        HideLoadGameDialog(this);

        var dialog = BaseOkDialog.NewInstance(this, "Un problème est survenu lors du chargement de la partie sauvegardée, qui va être supprimée.\nContactez support@company.example si le problème se présente sur d'autres parties.",
            "problem_while_loading_saved_game_dialog", false);
        // Dismissing the dialog and clearing IsClicking lets the menu accept clicks again.
        dialog.SetOkRunnable(() =>
        {
            dialog.Dismiss();
            IsClicking = false;
        }, "OK");

        ShowDialog(dialog);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        IsClicking = false;
    }

    protected void LoadPage(BasePage page)
    {
        if (PlatformTool.IsDesktop)
        {
            // On desktop, the window size and position are reset only when the current size is
            // reported invalid.
            if (ScreenTool.IsWindowSizeValid() == false)
            {
                ScreenTool.InitDesktopWindowSizeAndPosition(Window);
            }
        }

        PlatformDependant.UpdateCurrentPage(page);

        // The push is not awaited: Init and the delayed size listener start at once, while
        // PageLoadedAction waits for the push to complete and is sent back to the UI thread.
        Navigation.PushAsync(page).ContinueWith(_ => PlatformDependant.RunOnUiThread((() => PageLoadedAction(this, page))));
        page.Init(true);
        // The size listener is attached after a 1000 ms delay.
        DelayTool.DelayUiThreadAction(1000, page.AddSizeChangeListener);
    }

    protected virtual void PageLoadedAction(BasePage page, BasePage loadedPage)
    {
        loadedPage.PageIsLoaded();
    }

    protected void CheckWordButton_OnClicked(object sender, EventArgs e)
    {
        ShowCheckWordDialog();
    }

    protected void NewVersionButton_OnClicked(object sender, EventArgs e)
    {
        CheckForNewAppVersion(true);
    }

    protected static MainMenuButton CreateMenuButton(string text, string iconName, int marginBottom = 2, double? buttonHeight = null)
    {
        // A null height falls back to LayoutTool.MainMenuButtonHeight.
        return new MainMenuButton(text, iconName, buttonHeight ?? LayoutTool.MainMenuButtonHeight, marginBottom);
    }

    protected static MainMenuButton CreateColoredMenuButton(string text, string iconName, Color backgroundColor, int marginBottom = 2, double? buttonHeight = null)
    {
        return new MainMenuButton(text, iconName, buttonHeight ?? LayoutTool.MainMenuButtonHeight, marginBottom, backgroundColor);
    }
}
