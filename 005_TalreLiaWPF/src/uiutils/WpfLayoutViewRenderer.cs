/*
 * Gives a Xamarin Layout a LayoutFormsPanel as its native WPF panel. The panel is set before the
 * base handler runs, so it is already in place at that point.
 */
using System.Windows.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.WPF;

namespace TalreLia.WPF.uiutils {
    public class WpfLayoutViewRenderer : LayoutRenderer {
        protected override void OnElementChanged(Xamarin.Forms.Platform.WPF.ElementChangedEventArgs<Layout> e) {
            if (e.NewElement != null) {
                SetNativeControl(new LayoutFormsPanel(Element, e.NewElement));
            }

            base.OnElementChanged(e);
        }
    }

    public class LayoutFormsPanel : FormsPanel {
        private Layout Layout { get; }

        public LayoutFormsPanel(Layout element, Layout layout) : base(element) {
            Layout = layout;
        }
    }
}
