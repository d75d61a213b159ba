/*
 * A "more" menu whose named XAML elements are fetched with FindByName each time a property is
 * read, so the base menu and callers reach them without stored fields. Its score button hands the
 * click to the current board page.
 */
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui.Controls.Xaml;
using Thickness = Microsoft.Maui.Thickness;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MoreMenuLayout : BaseMenuLayout
{
  /// <summary>
  /// Static, so every instance shares it: 40 units horizontally and 5 vertically.
  /// </summary>
  public static Thickness separatorMargin = new(40, 5);
  
  public MoreMenuLayout()
  {
    InitializeComponent();
  }
  
  public override CustomStackLayout MenuButtonsLayout => (CustomStackLayout)this.FindByName("MenuButtonsLayoutVar");

  public CustomLabel MoreContextualMenuInfoLabel => (CustomLabel)this.FindByName("MoreMenuInfoLabelVar");
  public ContextualMenuButton MoreContextualMenuScoreButton => (ContextualMenuButton)this.FindByName("MoreContextualMenuScoreButtonVar");
  public CustomSpannableLabel MoreMenuScoreLabel => (CustomSpannableLabel)this.FindByName("MoreMenuScoreLabelVar");
  public BoxView MoreMenuScoreItemsSeparatorView => (BoxView)this.FindByName("MoreMenuScoreItemsSeparatorViewVar");
  
  /// <summary>
  /// Assumes the current page is a BoardPage; the cast throws if it is not.
  /// </summary>
  private void MoreMenuScoreButton_OnClicked(object sender, EventArgs e)
  {
    ((BoardPage)PlatformDependant.CurrentPage).ClickOnMoreMenuScoreButton();
  }
}
