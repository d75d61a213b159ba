/*
 * Builds the "about" dialog, which shows the app and online-mode versions, contact labels and a
 * log button, all at the message font size. NewInstance is the entry point: it constructs the
 * dialog, runs Init, adjusts its size, then adds footer buttons for update and licencies-list
 * checks. The licencies button and the bug-report button appear only for players who are not
 * unsubscribed. Click handlers hand web pages, e-mail and log retrieval to
 * BasePage.PlatformDependant.
 */
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Layouts;
using System.Diagnostics.CodeAnalysis;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.dialogs
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutDialog : BaseAskDialog
	{
		/// <summary>
		/// Set in the constructor so the neutral button's callback can later pass the debug flag to
		/// the licencies-file check.
		/// </summary>
		private bool IsDebug { get; }

		/// <summary>
		/// The title gains " (DEBUG)" when isDebug is true; the message argument is null, matching
		/// MessageLabel returning null below.
		/// </summary>
		public AboutDialog(bool isDebug)
			: base("À propos de " + PlatformDependant.AppName + (isDebug ? " (DEBUG)" : ""), null, "about_dialog", true, false, true, null, LeftOrRight.DEFAULT)
		{
			InitializeComponent();
			IsDebug = isDebug;
		}

		public static AboutDialog NewInstance(BasePage basePage, bool isDebug)
		{
			AboutDialog dialog = new AboutDialog(isDebug);
			// Init runs with no page, before AdjustSize and the buttons are set up.
			dialog.Init(null);
            dialog.AdjustSize();

            dialog.SetButton(ButtonType.NEGATIVE, PlatformDependant.AppName, () =>
			{
				BasePage.CheckForNewAppVersion(true);
			}, false);

            // The licencies-list button is only added for players who are not unsubscribed, the
            // same rule that governs ReportBugButton's visibility in Init.
            if(!SecurityTool.IsUnsubscribedPlayer)
                dialog.SetButton(ButtonType.NEUTRAL, "La liste des licencié(e)s", () =>
                {
                    BasePage.CheckForNewLicenciesFileVersion(true, dialog.IsDebug);
                }, false);

			return dialog; 
		}

		protected override void Init(BasePage basePage = null)
		{
			base.Init(basePage);

			// Each label receives the same message font size both inside its formatted text and on
			// its FontSize property below.
			VersionLabel.FormattedText = TextTool.MakeBold("Version : //" + BasePage.PlatformDependant.AppVersionString + "// (build " + Microsoft.Maui.ApplicationModel.AppInfo.Current.BuildString + ")", GetMessageFontSize());
			OnlineModeVersionLabel.FormattedText = TextTool.MakeBold("Version " + BasePage.Connector.ModeName + " : //" + BasePage.PlatformDependant.OnlineModeVersion + "//", GetMessageFontSize());
			WebsiteLabel.FormattedText = TextTool.MakeBold("Site web : //www.club-site.example/logiciels.php//", GetMessageFontSize());
            ReportBugLabel.FormattedText = TextTool.MakeBold("Un problème ? Une suggestion ? Remplissez //le formulaire sur votre fiche//.", GetMessageFontSize());
            MailLabel.FormattedText = TextTool.MakeBold("Une question ? Envoyez un e-mail à //support@club-site.example//.", GetMessageFontSize());

			VersionLabel.FontSize = GetMessageFontSize();
			OnlineModeVersionLabel.FontSize = GetMessageFontSize();
			WebsiteLabel.FontSize = GetMessageFontSize();
			ReportBugLabel.FontSize = GetMessageFontSize();
            MailLabel.FontSize = GetMessageFontSize();
            CheckUpdateForLabel.FontSize = GetMessageFontSize();

            ReportBugButton.IsVisible = !SecurityTool.IsUnsubscribedPlayer;

		    // The online mode version line stays visible only on desktop platforms.
		    if(!PlatformTool.IsDesktop)
		    {
		        OnlineModeVersionLabel.IsVisible = false;
            }

            InitLogButton();
		}

		private void InitLogButton()
		{

			// The log button is built in code rather than XAML; its text is "Envoyer mon log" on
			// mobile and "Récupérer mon log" elsewhere.
			ISimpleLabelButton logButton = new SimpleLabelButton(true, true, true, null, null, true, 0, Colors.defaultTextColor)
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
				HeightRequest = 35,
				Margin = new Thickness(0, 5, 0, 0),
				Text = PlatformTool.IsMobile ? "Envoyer mon log" : "Récupérer mon log",
				FontSize = GetMessageFontSize()
            };

			logButton.Clicked += (object sender, EventArgs args) =>
			{
				BasePage.PlatformDependant.AskRetrieveAndSendLogFile(BasePage);
			};

			// The cast is needed because the button is held through the ISimpleLabelButton
			// interface, while the layout takes a View.
			MainLayout.Add((View)logButton);
		}

		private void WebsiteButton_OnClicked(object sender, EventArgs e)
		{
			BasePage.PlatformDependant.OpenWebPage("https://www.club-site.example/logiciels.php");
		}

		private void ReportBugButton_OnClicked(object sender, EventArgs e)
		{
            BasePage.PlatformDependant.OpenWebPage("https://www.club-site.example/mafiche.php?page=ixronix.bugs");
        }

        private void MailButton_OnClicked(object sender, EventArgs e)
        {
            BasePage.PlatformDependant.SendEmailTo("support@club-site.example");
        }

		protected override Grid MainDialogLayout => AboutDialogMainLayout;
		protected override ScrollView DialogMainScrollView => AboutDialogMainScrollView;
		protected override Label DialogTitleLabel => AboutDialogTitleLabel;
		protected override CustomSpannableLabel MessageLabel => null;
		protected override Grid ButtonsGrid => AboutDialogButtonsGrid;
		protected override Grid CrossToQuitLayout => AboutDialogTitleLayout;
		/// <summary>
		/// Mobile tiny screens get 20 extra units of button-grid height; for example, a base height
		/// of 50 becomes 70, while other devices keep 50.
		/// </summary>
		protected override double ButtonsGridHeight => base.ButtonsGridHeight + (PlatformTool.IsMobile && BasePage.ScreenTool.IsTinyScreen() ? 20 : 0);
	}
}
