/*
 * Grid that hosts action buttons in front of a background view. On WPF it uses a WPF-specific
 * background and elsewhere the standard one. Callers can pin its height.
 */
using TalreLia.tools;
using TalreLia.uiutils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Classic.uiutils
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassicActionButtonsLayout : Grid
    {

        public ClassicActionButtonsLayout()
        {
            InitializeComponent();
            // Runs after InitializeComponent so that the background, inserted at index 0, sits
            // behind the children declared in XAML.
            HandleBackgroundView();
        }


        public static readonly Thickness MarginAround = new Thickness(5, 0, 5, 5);

        public void UpdateHeight(double height)
        {
            // Setting both values stops the layout from shrinking below the given height.
            HeightRequest = height;
            MinimumHeightRequest = height;
        }

        private void HandleBackgroundView()
        {
            View backgroundView = PlatformTool.IsWpf ? (View)new Classic.uiutils.wpf.WpfClassicStandardLayoutBackground(this)
                                                     : (View)new ClassicStandardLayoutBackground(this);
            backgroundView.HorizontalOptions = LayoutOptions.FillAndExpand;
            backgroundView.VerticalOptions = LayoutOptions.FillAndExpand;
            Children.Insert(0, backgroundView);
        }
    }
}
