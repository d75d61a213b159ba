/*
 * Entry base whose owner sets ReturnButtonAction, which runs when the keyboard return button is
 * reported and does nothing while unset.
 */
using TalreLia.pages;
using TalreLia.tools;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace TalreLia.uiutils;

public abstract class CustomEntry : Entry
{
    public System.Action ReturnButtonAction { get; set; }

    public CustomEntry()
    {
        if (PlatformTool.IsMobile)
        {                 // disable auto sizing (based on accessibility settings)
            this.FontAutoScalingEnabled = false;
        }
    }
    
    /// <summary>
    /// Sets only the background, falling back to the platform entry colour; the mobile font-scaling
    /// change of the parameterless constructor does not run on this path.
    /// </summary>
    protected CustomEntry(Color backgroundColor = null)
	{
        this.BackgroundColor = backgroundColor ?? BasePage.PlatformDependant.EntryBackgroundColor;
	}

    public void KeyboardReturnButtonClicked() {
        ReturnButtonAction?.Invoke();
    }
}
