/*
 * Lets the user create or destroy the app's server from a dialog with a port entry. NewInstance
 * wires the back and neutral buttons, picking the neutral label from whether the connector
 * currently has a server, then fills and sizes the dialog. Init uses the same server state to show
 * the right port and lock or unlock the entry. ClickOnNeutralButton either tears down the running
 * server or parses the entry and asks the menu page to create one. The binding region hands the
 * XAML-named elements to the base dialog.
 */
using TalreLia.pages;
using TalreLia.uiutils;
using TalreLia.utils;
using TalreLia.tools;
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class HandleServerDialog: BaseAskDialog
{
    public HandleServerDialog() : base(
        title: "Gestion du serveur",
        message: "Configurez le port du serveur.",
        dialogId: "handler_server_dialog")
    {
        InitializeComponent();
    }

    protected override DialogManager.DialogWidth DialogWidth => DialogManager.DialogWidth.VERY_WIDE;

    /// <summary>
    /// Casts the shared base page, so it throws InvalidCastException if the dialog is opened from
    /// any page other than MenuPage.
    /// </summary>
    private static MenuPage MenuPage => (MenuPage) BasePage;

    public static HandleServerDialog NewInstance() {
        var dialog = new HandleServerDialog();

        dialog.SetButton(ButtonType.NEGATIVE, "Retour", () => dialog.Dismiss());
        // The label is fixed here from the server state at creation time, so each dialog instance
        // serves only one action.
        dialog.SetButton(ButtonType.NEUTRAL, BasePage.Connector.IsServerNull ? "Créer le serveur" : "Détruire le serveur", dialog.ClickOnNeutralButton, false);

        // Init fills the entry and fonts before AdjustSize, so the size is computed from the final
        // content.
        dialog.Init();
        dialog.AdjustSize();
        return dialog;
    }

    protected override void Init(BasePage? basePage = null) {
        base.Init(basePage);
        PortEntryVar.FontSize = GetMessageFontSize();
        PortLabelVar.FontSize = GetMessageFontSize();
        // With no server, the connector's configured port is shown; otherwise the running server's
        // own port is shown.
        PortEntryVar.Text = (BasePage.Connector.IsServerNull ? BasePage.Connector.Port : BasePage.Server.Port).ToString();
        PortEntryVar.IsEnabled = BasePage.Connector.IsServerNull;
        PortEntryVar.TextColor = PortEntryVar.IsEnabled ? Colors.defaultTextColor : Colors.darkerDisabledTextColor;
    }

    private void IpAddress_OnClicked(object? sender, EventArgs? e) {
        BasePage.PlatformDependant.OpenWebPage("https://whatismyipaddress.com/fr/mon-ip");
    }

    private void ClickOnNeutralButton() {
        if (!BasePage.Connector.IsServerNull) {
            // Le serveur est censé ne pas être null, on va le détruire
            BasePage.Server.IsBeingManuallyDestructed = true;
            BasePage.DestroyServer();
            Dismiss();
            // Runs after the server is gone, so the menu button reflects the new state.
            MenuPage.UpdateServerButton();
        }
        else {
            // Le serveur doit être créé
            if (int.TryParse(PortEntryVar.Text, out var port)) {
                if (BasePage.Connector.IsServerNull) {
                    MenuPage.CreateServer(port);
                }
                Dismiss();
            }
            else {
                ShowToast("Le port n'est pas valide");
                FocusOnEntry(PortEntryVar);
            }
        }
    }

    private void FocusOnEntry(Entry entry) {
        entry.Focus();
    }

    #region binding

    protected override Grid MainDialogLayout => DialogMainLayoutVar;
    protected override ScrollView DialogMainScrollView => DialogMainScrollViewVar;
    protected override Label DialogTitleLabel => DialogTitleLabelVar;
    protected override Grid ButtonsGrid => ButtonsGridVar;
    protected override CustomSpannableLabel MessageLabel => MessageLabelVar;
    protected override Grid CrossToQuitLayout => TitleLayoutVar;

    #endregion

}
