/*
 * Turns touch events into click and long-click calls on a button model. TouchDown marks the model
 * clicked and schedules a long click after 600 ms. Release, cancel, or a move outside the view's
 * bounds clears the flag and cancels that pending long click. Only a release sends a normal click.
 */
using TalreLia.tools;

namespace TalreLia.uiutils;

public class MobileTouchHandler
{
	private const int LongPressDelay = 600;

	public MobileTouchHandler(IButton model)
	{
		Model = model;
	}

	private IButton Model { get; }

	private CancellationTokenSource LongPressCancelToken { get; set; }

	public void TouchDown()
	{
		if (Model.IsButtonEnabled)
		{
			Model.IsClicked = true;

			LongPressCancelToken = new CancellationTokenSource();
			DelayTool.DelayUiThreadAction(LongPressDelay, TriggerLongClick, LongPressCancelToken);
		}
	}

	public void TouchUp()
	{
		if (Model != null && Model.IsClicked)
		{
			LongPressCancelToken.Cancel();
			Model.IsClicked = false;

			Model.SendClicked();
		}
	}

	public void TouchCancel()
	{
		if (Model.IsClicked)
		{
			LongPressCancelToken.Cancel();
			Model.IsClicked = false;
		}
	}

	public void TouchMove(float x, float y)
	{
		if (Model.IsClicked)
		{
			// Coordinates are taken as relative to the view, so anything outside 0..Width by
			// 0..Height counts as leaving the button.
			if(x < 0 || y < 0 || x > ((View)Model).Width || y > ((View)Model).Height)
			{
				LongPressCancelToken.Cancel();
				Model.IsClicked = false;
			}
		}
	}

	private void TriggerLongClick()
	{
		// Clearing the flag first makes the later TouchUp skip, so a long press does not also send
		// a normal click.
		Model.IsClicked = false;
		Model.SendAlternativeClicked();
	}
}
