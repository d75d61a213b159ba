/*
 * Abstract stack layout for menus. Subclasses expose the stack that holds the menu buttons.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using View = Microsoft.Maui.Controls.View;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using TalreLia.uiutils;

namespace TalreLia.dialogs;

public abstract partial class BaseMenuLayout : CustomStackLayout
{

    public abstract CustomStackLayout MenuButtonsLayout { get; }

    /// <summary>
    /// Static and writable, so a change applies to every reader afterward.
    /// </summary>
    public static Thickness menuPadding = new Thickness(10);

    public BaseMenuLayout()
    {
        InitializeComponent();
    }
}
