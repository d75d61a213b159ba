/*
 * Shows a Xamarin ListView whose ItemsSource is a BestWordsListSource in WPF. The list's
 * visibility and scroll bar follow that source's solution count. Right-button presses are
 * swallowed. After each left-button release, the selection is cleared on a later UI-thread pass so
 * that the rows fall back to their normal look.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using TalreLia.uiutils;
using TalreLia.tools;
using Xamarin.Forms;
using Xamarin.Forms.Platform.WPF;

namespace TalreLia.WPF.uiutils {
    public class WpfBestWordsListViewRenderer : ListViewRenderer {
        private ListView Model { get; set; } = null!;
        /// <summary>
        /// Every member that reads SolutionsNumber requires ItemsSource to be a
        /// BestWordsListSource.
        /// </summary>
        private BestWordsListSource BestWordsListSource => Model.ItemsSource as BestWordsListSource;

        protected override void OnElementChanged(Xamarin.Forms.Platform.WPF.ElementChangedEventArgs<ListView> e) {
            base.OnElementChanged(e);
            Model = e.NewElement;
            UpdateScrollBarVisibility(false);

            GetNativeElement().PreviewMouseLeftButtonUp += OnMouseLeftButtonUp;
            GetNativeElement().PreviewMouseRightButtonDown += OnMouseRightButtonDown;
        }

        /// <summary>
        /// Marking the press handled in the preview phase keeps the list from acting on right
        /// clicks.
        /// </summary>
        private static void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e) {
            e.Handled = true;
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            // The unselect is queued through DelayTool instead of running inline, so the list's
            // own handling of this release comes first.
            DelayTool.DelayUiThreadAction(0, () => {
                // We need to"unselect" the selected item manually, otherwise it gets unselected
                // but all the items are still normal (instead of hoverColor at current mouse position),
                // until mouses leaves the list box.
                var listView = GetNativeElement() as System.Windows.Controls.ListView;
                listView.UnselectAll();
            });
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) {
            base.OnElementPropertyChanged(sender, e);
            UpdateScrollBarVisibility(false);
            // Recomputed on every property change. The list collapses, taking no space, when the
            // model is hidden or when there are zero solutions.
            GetNativeElement().Visibility = Model.IsVisible && BestWordsListSource.SolutionsNumber > 0
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        private void OnMouseEnter(object sender, System.Windows.Input.MouseEventArgs e) {
            UpdateScrollBarVisibility(false);
        }

        private void OnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e) {
            UpdateScrollBarVisibility(true);
        }

        private void UpdateScrollBarVisibility(bool forceHide) {
            // The bar is always shown only with more than two solutions: 3 gives Always, 2 gives
            // Never, and forceHide gives Never regardless of the count.
            Model.VerticalScrollBarVisibility = !forceHide && BestWordsListSource.SolutionsNumber > 2 ? ScrollBarVisibility.Always : ScrollBarVisibility.Never;
        }
    }
}
