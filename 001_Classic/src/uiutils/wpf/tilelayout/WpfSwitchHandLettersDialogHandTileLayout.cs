/*
 * WPF hand tile for the letter-swap dialog. Its drawing is built with the dialog and then gets
 * this tile as its model. SetIsSelected and SetIsUnselected update the drawing and invalidate the
 * view to redraw. SendAlternativeClicked raises AlternativeClicked, and IsAlternativeClickEnabled
 * reports whether any handler is attached.
 */
using System;
using Classic.dialogs;
using Classic.uiutils.drawing;
using Classic.uiutils.tilelayout;
using TalreLia.uiutils;
using TalreLia.uiutils.wpf.tilelayout;

namespace Classic.uiutils.wpf.tilelayout
{
	public class WpfSwitchHandLettersDialogHandTileLayout : WpfHighlightableDialogTileLayout<SwitchHandLettersDialogHandTileDrawing>, ISwitchHandLettersDialogHandTileLayout
	{
		public double GetWidth => Width;
		public double GetHeight => Height;

		public event EventHandler AlternativeClicked;
		
		public WpfSwitchHandLettersDialogHandTileLayout(SwitchHandLettersDialog dialog) : base(new SwitchHandLettersDialogHandTileDrawing(dialog))
		{
			// Set after the base constructor, because this cannot be passed in the base call.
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

		/// <summary>
		/// Turns false again once every handler is removed.
		/// </summary>
		public bool IsAlternativeClickEnabled => AlternativeClicked != null;
		
		public bool IsButtonEnabled
		{
			get => IsEnabled; 
			set => IsEnabled = value;
		}
	}
}
