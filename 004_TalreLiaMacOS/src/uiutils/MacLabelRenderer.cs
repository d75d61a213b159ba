using TalreLia.MacOS.uiutils;
using TalreLia.uiutils;
using Xamarin.Forms;
using Xamarin.Forms.Platform.MacOS;

namespace TalreLia.MacOS.uiutils
{
	/// <summary>
	/// Shifts every label up by 3 points while keeping its total vertical margin unchanged.
	/// </summary>
	public class MacLabelRenderer : LabelRenderer
	{
		protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
		{
			base.OnElementChanged(e);
			if (e.NewElement != null)
			{
				// This runs once for each new element, so the shift adds to whatever margin the
				// element already had.
				e.NewElement.Margin = new Thickness(
					e.NewElement.Margin.Left, e.NewElement.Margin.Top - 3, e.NewElement.Margin.Right, e.NewElement.Margin.Bottom + 3);
			}
		}
	}
}
