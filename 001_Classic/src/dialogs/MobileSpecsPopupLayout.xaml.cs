/*
 * Shows a list of player names, one per line, in a single white label, and sizes the popup from
 * how many names it holds; on phones the width and arrow position come from the screen width minus
 * layout margins, while tablets use fixed values.
 */
using Classic.connection;
using Classic.tools;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLia.uiutils;

namespace Classic.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MobileSpecsPopupLayout : CustomStackLayout, IPopup
{
  private const double LABEL_HEIGHT = 19;

  public static double FontSize
  {
    get { return PlatformTool.IsMobile ? 15 : 17; }
  }


  private CustomRegularLabel Label { get; }

  /// <summary>
  /// One label line per name plus the menu's vertical padding plus 8, so three names give 57 plus
  /// padding plus 8; it relies on SpecsNumber set by UpdateSpecs.
  /// </summary>
  public double ComputeHeight => SpecsNumber * LABEL_HEIGHT + BaseMenuLayout.menuPadding.VerticalThickness + 8;

  private int SpecsNumber { get; set; }

  public MobileSpecsPopupLayout()
  {
    InitializeComponent();

    // PopupWidth is read once, after InitializeComponent, so it sees Padding and Margin as they
    // stand then.
    Label = new CustomRegularLabel
    {
      FontSize = FontSize,
      TextColor = Colors.White,
      WidthRequest = PopupWidth
    };

    Children.Add(Label);
  }

  public void UpdateSpecs(List<ClassicOnlinePlayer> specs)
  {
    string aggregate = specs.Aggregate("", (current, spec) => current + spec.TruncatedName + "\n");
    // Trim drops the trailing newline, so an empty list gives empty text.
    aggregate = aggregate.Trim();
    Label.Text = aggregate;
    SpecsNumber = specs.Count;
  }

  public double ArrowCenter
  {
    get
    {
      if (PlatformTool.IsTablet)
      {
        return 35;
      }

      return ScreenTool.PxToDp(BasePage.ScreenTool.GetDefaultResolutionPx().Width) -
             ClassicLayoutTool.GetAbsoluteSpecsPopupLayoutLeftMargin() -
             LayoutTool.mobilePlayersAndMenuLayoutPadding.Right -
             35;
    }
  }

  public double PopupHeight => ComputeHeight;

  private double PopupWidth
  {
    get
    {
      if (PlatformTool.IsTablet)
      {
        // A width request of -1 leaves the label width unset on tablets.
        return -1;
      }

      return ScreenTool.PxToDp(BasePage.ScreenTool.GetDefaultResolutionPx().Width) -
             ClassicLayoutTool.GetAbsoluteSpecsPopupLayoutLeftMargin() - this.Padding.HorizontalThickness -
             this.Margin.HorizontalThickness - 5;
    }
  }
}
