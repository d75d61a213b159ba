using Microsoft.Maui.Controls;

namespace TalreLia.uiutils;

/// <summary>
/// Main layout for the app
/// </summary>
public class MainLayout : Grid
{
}
