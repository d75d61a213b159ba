using TalreLia.Code;
using TalreLia.models;
using TalreLia.pages;
using Microsoft.Maui.Controls;
using System.Diagnostics.CodeAnalysis;
using static TalreLia.Code.Constants;

namespace TalreLia.dialogs;

/// <summary>
/// Boîte de dialogue modale, qui affiche un message de fin de partie.
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public class GameEndDialog : SimpleAskDialog
{
}
