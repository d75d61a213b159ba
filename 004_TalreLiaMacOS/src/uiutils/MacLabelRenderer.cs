using System.Runtime.CompilerServices;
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
		private static readonly ConditionalWeakTable<Label, object> shiftedLabels = new ConditionalWeakTable<Label, object>();
		protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
		{
			base.OnElementChanged(e);
			if (e.NewElement != null && !shiftedLabels.TryGetValue(e.NewElement, out object shifted))
			{
				shiftedLabels.Add(e.NewElement, null);
				// The shift is applied once per label, and adds to whatever margin the
				// element already had.
				e.NewElement.Margin = new Thickness(
					e.NewElement.Margin.Left, e.NewElement.Margin.Top - 3, e.NewElement.Margin.Right, e.NewElement.Margin.Bottom + 3);
			}
		}
	}
}
