/*
 * Builds the mobile road map dialog. Init inflates the XAML and copies its named elements into the
 * base class's layout properties. It then adds the fixed rows and only after that calls the base
 * Init. Each Update runs the base update and then scrolls the rounds list to its bottom once the
 * page is ready.
 */
using System.Diagnostics.CodeAnalysis;
using TalreLia.env;
using TalreLia.dialogs.layout;
using TalreLia.pages;
using TalreLia.uiutils.layout;
using TalreLia.utils;
using Microsoft.Maui.Controls;

namespace TalreLia.dialogs;

public abstract partial class MobileRoadMapDialog: BaseRoadMapDialog
{
	protected override void Init(BasePage? basePage = null)
	{
		InitializeComponent();
		// InitLayout reads these properties, so all assignments must come before it runs.
		RoadMapDialogMainLayout = RoadMapDialogMainLayoutVar;
		RoadMapDialogTitleLayout = RoadMapDialogTitleLayoutVar;
		RoadMapDialogTitleLabel = RoadMapDialogTitleLabelVar;
		RoundsScrollView = RoundsScrollViewVar;
		RoundsLayout = RoundsLayoutVar;
		AdditionalRoadMapLabel = AdditionalRoadMapLabelVar;

		InitLayout();
		
		base.Init(basePage);
	}
	
	private void InitLayout()
	{
		RoadMapDialogMainLayout.RowDefinitions.Add(new RowDefinition
		{
			Height = GetPixellizedWidth() * 0.25,
		});
		RoundsLayout?.RowDefinitions.Add(new RowDefinition
		{
			Height = GamePadding * 2.0,
		});
		EmptyRoundLayouts();
	}
	
	private void ScrollToBottom()
	{
		// Wait for the scroll view to be properly initialized
		WaitPendingPage(() =>
		{
			// Scrolls without animation to the rounds layout's requested height, or to 0 when the
			// layout is null.
			RoundsScrollView?.ScrollToAsync(0, RoundsLayout?.HeightRequest ?? 0, false);
		});
	}

	public override void Update(IMovesHistory movesHistory)
	{
		base.Update(movesHistory);
		ScrollToBottom();
	}
}
