/*
 * Hand tile in the letter-swap dialog. The drawing is built with the dialog and then given this
 * tile as its model. Selecting or unselecting a letter updates the drawing and invalidates the
 * view so it redraws. SendAlternativeClicked raises AlternativeClicked, and
 * IsAlternativeClickEnabled is true only while a handler is attached.
 */
using System;
using Classic.dialogs;
using Classic.uiutils.drawing;
using TalreLia.uiutils;
using TalreLia.uiutils.tilelayout;

namespace Classic.uiutils.tilelayout
{
	public class SwitchHandLettersDialogHandTileLayout : HighlightableDialogTileLayout<SwitchHandLettersDialogHandTileDrawing>, ISwitchHandLettersDialogHandTileLayout
	{
		public double GetWidth => Width;
		public double GetHeight => Height;

		public event EventHandler AlternativeClicked;
		
		public SwitchHandLettersDialogHandTileLayout(SwitchHandLettersDialog dialog) : base(new SwitchHandLettersDialogHandTileDrawing(dialog))
		{
			// The model is set after the base constructor, because the base call cannot receive
			// this.
			ViewDrawing.Model = this;
		}

		public void SetIsSelected(char letter)
		{
			ViewDrawing.SetIsSelected(letter);
			Invalidate();
		}

		public void SetIsUnselected(char letter)
		{
			ViewDrawing.SetIsUnselected(letter);
			Invalidate();
		}

		public void SendAlternativeClicked()
		{
			AlternativeClicked?.Invoke(this, EventArgs.Empty);
		}

		public bool IsAlternativeClickEnabled => AlternativeClicked != null;
		
		public bool IsButtonEnabled
		{
			get => IsEnabled; 
			set => IsEnabled = value;
		}
	}
}
