/*
 * Renders CustomListView without selection highlighting and keeps its background on the element's
 * ForcedBackgroundColor, reapplying it after every property change.
 */
using System;
using System.ComponentModel;
using AppKit;
using TalreLia.MacOS.uiutils;
using TalreLia.uiutils;
using Xamarin.Forms;
using Xamarin.Forms.Platform.MacOS;

namespace TalreLia.MacOS.uiutils
{
	public class MacListViewRenderer : ListViewRenderer
	{
		CustomListView Model { get; set; }
	
		protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
		{
			base.OnElementChanged(e);
			Model = (CustomListView)e.NewElement;

			if (Model != null)
			{
				NativeTableView.SelectionHighlightStyle = NSTableViewSelectionHighlightStyle.None;
				UpdateBackgroundColor();
			}
		}
		
		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
			UpdateBackgroundColor();
		}

		private void UpdateBackgroundColor()
		{
			if (Model != null)
			{
				// Colors both the table and its enclosing clip view. If the superview is not an
				// NSClipView or anything else fails, the exception is swallowed, possibly after
				// only the table was colored.
				try
				{
					var backgroundColor = Model.ForcedBackgroundColor;
					NativeTableView.BackgroundColor = backgroundColor.ToNSColor();
					((NSClipView) NativeTableView.Superview).BackgroundColor = backgroundColor.ToNSColor();
				}
				catch (Exception)
				{
					//ignore: better than a weird line followed by a scrolled wordlist properties display
				}
			}
		}

		/// <summary>
		/// Clears any row selection in the native table.
		/// </summary>
		private void NewElementOnItemTapped(object sender, ItemTappedEventArgs e)
		{
			NativeTableView.DeselectAll(this);
		}
	}
}
