/*
 * Base for the canvas drawers: Draw clears the canvas, so subclasses call base.Draw before
 * painting, and BasePage gives the platform's current page.
 */
using SkiaSharp;
using SkiaSharp.Views.Maui.Controls;

using TalreLia.pages;

using PlatformDependant = TalreLia.tools.PlatformDependant;

namespace TalreLia.uiutils.drawing
{
	public abstract class ViewDrawing
	{
		#region Getters/Setters -------------------------------
		protected static BasePage BasePage => PlatformDependant.CurrentPage;
		#endregion Getters/Setters -------------------------------

		public virtual void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
		{
			canvas.Clear();
		}
    }
}
