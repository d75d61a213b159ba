/*
 * Bar holding an invite-players button at the left and an arena-settings button at the right, over
 * a drawn background chosen per platform. The caller supplies both views, and only their
 * horizontal placement is changed here.
 */
#region

using Classic.uiutils.wpf;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

#endregion

namespace Classic.uiutils
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassicRoomMasterButtonsLayout : Grid
    {
        public ClassicRoomMasterButtonsLayout(View invitePlayersButton, View arenaSettingsButton)
        {
            InitializeComponent();

            // The background is inserted at index 0 so the button row added below draws over it.
            HandleBackgroundView();

            CustomStackLayout layout = new CustomStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 6
            };

            // Start and End with expand push the two buttons to opposite ends of the horizontal
            // row.
            invitePlayersButton.HorizontalOptions = LayoutOptions.StartAndExpand;
            arenaSettingsButton.HorizontalOptions = LayoutOptions.EndAndExpand;

            layout.Children.Add(invitePlayersButton);
            layout.Children.Add(arenaSettingsButton);

            Children.Add(layout);
        }

        private void HandleBackgroundView()
        {
            // WPF gets its own background type and other platforms get the SkiaSharp canvas; both
            // watch this Grid for property changes.
            View backgroundView = PlatformTool.IsWpf
                ? (View) new WpfClassicStandardLayoutBackground(this)
                : new ClassicStandardLayoutBackground(this);

            backgroundView.HorizontalOptions = LayoutOptions.FillAndExpand;
            backgroundView.VerticalOptions = LayoutOptions.FillAndExpand;

            Children.Insert(0, backgroundView);
        }
    }
}
