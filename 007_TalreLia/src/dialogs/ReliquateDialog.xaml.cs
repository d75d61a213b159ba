/*
 * Configures the reliquate dialog's keyboard tiles from the layout resources, the pixel width and
 * the rack's keyboard type. It passes a close action that leaves the menu and closes the popup,
 * together with RackManager.ReliquateTiles. The keys are then disabled to match the rack.
 */
using System.Diagnostics.CodeAnalysis;
using TalreLia.env;
using TalreLia.dialogs.layout;
using TalreLia.pages;
using TalreLia.rack;
using TalreLia.uiutils.tilelayout;
using Microsoft.Maui.Controls;
using AppResources = TalreLia.resx.ReliquateDialog;

namespace TalreLia.dialogs;

public partial class ReliquateDialog: KeyboardDialog
{
	protected override void InitKeyboardTile(IKeyboardTileLayout tileLayout, int stillLettersNumber)
	{
		tileLayout.Init(
			AppResources.LettersCoordinates,
			AppResources.LettersRowSpan,
			AppResources.LettersColumnSpan,
			AppResources.SpaceWidth,
			GetPixellizedWidth(), RackManager.KeyboardLayoutType!,
			false,
			AppResources.LettersForSpecialTiles,
			null,
			() =>
			{
				MainPage.Instance.InMenu = false;
				BasePage.ClosePopup();
			},
			RackManager.ReliquateTiles);
		// Disable keys according to the letters still in the rack:
		tileLayout.DisableTiles();
	}
}
