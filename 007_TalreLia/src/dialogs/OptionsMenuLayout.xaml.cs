/*
 * Hosts the options menu, which hands its XAML-declared button stack to the base layout, and
 * defines an immutable bundle of game settings, joker flag, OdsNum and vocabulary level.
 */
using TalreLia.game;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class OptionsMenuLayout : BaseMenuLayout
{
    public OptionsMenuLayout()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Lets the shared base layout reach this menu's XAML-defined button stack.
    /// </summary>
    public override CustomStackLayout MenuButtonsLayout => MenuButtonsLayoutVar;
}

/// <summary>
/// Every property is get-only, so values are fixed at construction.
/// </summary>
public class OverallGameSettings (GameSettings gameSettings, bool isJokerGame, int odsNum, VocLevel vocLevel)
{
    public GameSettings GameSettings { get; } = gameSettings;
    public bool IsJokerGame { get; } = isJokerGame;
    public int OdsNum { get; } = odsNum;
    public VocLevel VocLevel { get; } = vocLevel;
}
