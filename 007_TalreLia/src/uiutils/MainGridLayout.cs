using Microsoft.Maui.Controls;

namespace TalreLia.uiutils;

/// <summary>
/// Main grid view of the app
/// </summary>
public class MainGridLayout : Grid
{
}
