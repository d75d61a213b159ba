/*
 * A view controller registered with the Objective-C runtime as "ViewController", whose overrides
 * only pass through to the base class.
 */
using System;
using AppKit;
using Foundation;

namespace Classic.MacOS
{
	[Register("ViewController")]
	public class ViewController : NSViewController
	{
		/// <summary>
		/// The runtime uses this handle constructor when it creates the controller from native
		/// code.
		/// </summary>
		public ViewController (nint handle) : base (handle)
		{}

		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();
        }

        public override NSObject RepresentedObject
        {
			get {
				return base.RepresentedObject;
			}
			set {
				base.RepresentedObject = value;
			}
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
