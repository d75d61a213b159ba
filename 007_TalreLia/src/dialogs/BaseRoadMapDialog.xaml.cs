/*
 * Base for road map dialogs; assigning MovesHistory forwards it to the MovesHistoryNavigation
 * control.
 */
using TalreLia.uiutils;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using TalreLia.utils;

namespace TalreLia.dialogs;

public abstract partial class BaseRoadMapDialog
{
	protected IMovesHistory MovesHistory {set => MovesHistoryNavigation.MovesHistory = value; }
}
