/*
 * A view controller whose overrides only call the base implementation. It keeps the handle
 * constructor used when it is created from native code.
 */
using System;
using AppKit;
using Foundation;

namespace TalreLia.MacOS
{
	public class ViewController : NSViewController
	{
		public ViewController(IntPtr handle) : base(handle)
		{
		}

		public override NSObject RepresentedObject
		{
			get { return base.RepresentedObject; }
			set
			{
				base.RepresentedObject = value;
			}
		}

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();
		}

		private void ReleaseDesignerOutlets()
		{
		}
	}
}
