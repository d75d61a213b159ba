/*
 * Shows a side menu with a title, an icon and a column of text buttons built from descriptor
 * objects. Callers pass the title, icon name and descriptors to Update, which rebuilds the buttons
 * each time. A button click can close the panel through the current page and then runs its action.
 */
using System;
using System.Collections.Generic;
using TalreLia.pages;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.dialogs {
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class RightMenuPanel : CustomStackLayout {
    /// <summary>
    /// One button's description. CloseMenu defaults to true, so buttons close the panel unless the
    /// caller opts out.
    /// </summary>
    public class RightPanelButtonInfo {
      public string IconName { get; }
      public string Text { get; }
      public Action ClickAction { get; }
      public bool CloseMenu { get; }

      public RightPanelButtonInfo(string iconName, string text, Action clickAction, bool closeMenu = true) {
        IconName = iconName;
        Text = text;
        ClickAction = clickAction;
        CloseMenu = closeMenu;
      }
    }

    /// <summary>
    /// Read on each access, so closing targets whichever page is current when the click happens.
    /// </summary>
    protected static BasePage BasePage => TalreLia.tools.PlatformDependant.CurrentPage;

    public RightMenuPanel() {
      InitializeComponent();
    }

    private void ClosePanelButton_OnClicked(object sender, EventArgs e) {
      BasePage.CloseRightMenuPanel();
    }

    public void Update(string title, string iconName, List<RightPanelButtonInfo> buttonInfos) {
      PanelTitleLabelVar.Text = title;
      IconVar.ImageSourceName = iconName;

      // Clearing first makes each Update replace the old buttons rather than append to them.
      PanelButtonsLayoutVar.Children.Clear();
      foreach (RightPanelButtonInfo b in buttonInfos) {
        PanelButtonsLayoutVar.Children.Add(CreateRightMenuPanelButton(b));
      }
    }

    private static View CreateRightMenuPanelButton(RightPanelButtonInfo buttonInfo) {
      // Only Text from the descriptor is shown; IconName is not used for the button.
      var button = new SimpleLabelButton(true, false) {
        HorizontalOptions = LayoutOptions.FillAndExpand,
        VerticalOptions = LayoutOptions.Center,
        HeightRequest = 40,
        Text = buttonInfo.Text,
        FontSize = 15,
        Margin = new Thickness(0, 10, 0, 0),
        TextColor = Colors.defaultTextColor
      };

      // When CloseMenu is set, the panel closes before ClickAction runs. The action runs in both
      // cases.
      button.Clicked += (sender, args) => {
        if (buttonInfo.CloseMenu) {
          BasePage.CloseRightMenuPanel();
        }
        buttonInfo.ClickAction();
      };

      return button;
    }
  }
}
