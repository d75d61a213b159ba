/*
 * Builds the options menu: it loads the layout, populates the shared menu buttons and then sets
 * the row definitions, with any exception passed to HandleException.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace TalreLia.dialogs;

public partial class OptionsMenuLayout : BaseMenuLayout
{
    public OptionsMenuLayout()
    {
        try
        {
            InitializeComponent();

            PopulateMenuButtonsLayout();

            InitMenuButtonsLayoutRowsDefinition();
        }
        catch (Exception e)
        {
            basePage.App.HandleException(e);
        }
    }
}
