/*
 * Builds and switches the main menu's button layouts and runs the admin checkboxes that drive
 * match and maintenance state. InitNewDesignButtons creates the buttons once per call and places
 * them in three grids: not identified, identified but offline, and connected.
 * UpdateNewDesignButtonsLayout picks the visible grid from the Connector, SecurityTool and online
 * flags, then moves shared views between grids and sets which online buttons are enabled. The
 * maintenance part reads start and end dates from a server text file, checks them, and schedules
 * start and end timers that share one CancellationTokenSource. Every change to the match, ranked
 * or maintenance state is sent to ClassicServer when it is set.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Classic.utils;
using Classic.dialogs;
using TalreLia.pages;
using TalreLia.dialogs;
using TalreLia.tools;
using TalreLia.utils;
using Colors = Microsoft.Maui.Graphics.Colors;
using Classic.uiutils;
using TalreLia.uiutils;
using Color = Microsoft.Maui.Graphics.Color;
using Classic.connection;
using System.Threading;

namespace Classic.pages
{
	public partial class ClassicMenuPage : MenuPage
	{
		// PLAYER IDENTIFICATION / NON-LICENCIE SUBSCRIPTION NEW DESIGN

		void InitNewDesignButtons(bool isFirstInit)
		{
			// The old buttons layout is hidden for good; from here on, only the three new-design
			// grids are shown or hidden.
			ButtonsLayoutVar.IsVisible = false;

			// Row and column definitions are added only on the first call, so a later call does
			// not add more to the grid.
			if (isFirstInit)
			{
				// Connected grid: two star columns and two fixed rows, 140 on phone and 260
				// otherwise, holding the four main buttons.
				ConnectedNewDesignButtonsGridVar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				ConnectedNewDesignButtonsGridVar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				ConnectedNewDesignButtonsGridVar.RowDefinitions.Add(new RowDefinition { Height = PlatformTool.IsPhone ? 140 : 260 });
				ConnectedNewDesignButtonsGridVar.RowDefinitions.Add(new RowDefinition { Height = PlatformTool.IsPhone ? 140 : 260 });

				if (PlatformTool.IsPhone)
				{
					// On phone, a third auto-sized row under the buttons takes the delayed-games
					// or unlock slot. Elsewhere, a third 338-wide column takes it instead.
					ConnectedNewDesignButtonsGridVar.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				}
				else
				{
					ConnectedNewDesignButtonsGridVar.ColumnDefinitions.Add(new ColumnDefinition { Width = 338 });
				}

				// These indexes assume the not-identified grid already has at least three row
				// definitions and the not-connected grid at least two.
				NotIdentifiedNewDesignButtonsGridVar.RowDefinitions[0].Height = PlatformTool.IsPhone ? 140 : 180;
				NotIdentifiedNewDesignButtonsGridVar.RowDefinitions[1].Height = PlatformTool.IsPhone ? 140 : 180;
				NotIdentifiedNewDesignButtonsGridVar.RowDefinitions[2].Height = PlatformTool.IsPhone ? 140 : 180;
				NotConnectedNewDesignButtonsGridVar.RowDefinitions[0].Height = PlatformTool.IsPhone ? 140 : 180;
				NotConnectedNewDesignButtonsGridVar.RowDefinitions[1].Height = PlatformTool.IsPhone ? 140 : 180;
			}

			PlayFreelyNewButton = CreateNewMenuButton("Je teste gratuitement",
				"jouez " + 10 + " parties gratuites contre des robots",
				"mobile_bot_icon",
				PlayFreelyButton_OnClicked);

			IamLicensedNewButton = CreateNewMenuButton("Je suis licencié(e)",
				"débloquez ClassiJeu en tant que licencié de la Fédération française de Scrabble",
				"mobile_key_icon",
				IamLicensedButton_OnClicked,
				Color.FromArgb("CAFAFF"));

			IamNotLicensedNewButton = CreateNewMenuButton("Je ne suis pas licencié(e)",
				"débloquez ClassiJeu en créant ou en vous connectant avec votre compte non-licencié",
				"mobile_thunderbolt_icon",
				IamNotLicensedButton_OnClicked,
				Colors.White);

			ConnectionNewButton = CreateNewMenuButton("Connexion",
				"jouez en ligne contre d'autres joueurs",
				"mobile_connect_icon",
				HandleConnectButton_OnClicked);

			TrainingNewButton = CreateNewMenuButton("Entraînement",
				"contre 4 robots de niveaux différents",
				"mobile_bot_icon",
				TrainingButton_OnClicked);

			CreateRoomNewButton = CreateNewMenuButton("Jouer un match",
				"en différé ou en direct",
				"mobile_create_match_icon",
				CreateMobileRoomButton_OnClicked);

			JoinRoomNewButton = CreateNewMenuButton("Rejoindre un match",
				"ouvert par d'autres joueurs",
				"mobile_join_match_icon",
				TalreLia.connection.clientserver.ConnectedMenu.JoinRoomButton_OnClicked);

			RetrieveMatchNewButton = CreateNewMenuButton("Se reconnecter à un match",
				"ajourné ou terminé",
				"mobile_reconnect_match_icon",
				ReconnectToMatchButton_OnClicked);

			UnlockButton = CreateNewMenuButton("Tout débloquer",
				"s'abonner pour " + ClassicConstants.SubPriceStr,
				"mobile_diamond_icon",
				UnlockClassiJeuMatchButton_OnClicked);

			// Grid.Add takes the column first and then the row, so the three choices are stacked
			// in column 0.
			NotIdentifiedNewDesignButtonsGridVar.Add(PlayFreelyNewButton, 0, 0);
			NotIdentifiedNewDesignButtonsGridVar.Add(IamLicensedNewButton, 0, 1);
			NotIdentifiedNewDesignButtonsGridVar.Add(IamNotLicensedNewButton, 0, 2);

			// The connection button with its help, as MenuPage knows it.
			var connectInfoButton = new CustomImageGridButton { ImageSourceName = "information_button_background", WidthRequest = 44, VerticalOptions = LayoutOptions.Center, ImagePadding = 10 };
			connectInfoButton.Clicked += HandleConnectInfoButton_OnClicked;
			// ConnectionButton pairs the connect button with its info button in one horizontal
			// row, placed in the not-connected grid at column 0, row 0.
			ConnectionButton = new CustomStackLayout { Orientation = StackOrientation.Horizontal, Children = { ConnectionNewButton, connectInfoButton } };
			NotConnectedNewDesignButtonsGridVar.Add(ConnectionButton, 0, 0);

			// Training is left out here. HandleTrainingButtonParent places it at (1,1) in this
			// grid or at (0,1) in the not-connected grid.
			ConnectedNewDesignButtonsGridVar.Add(CreateRoomNewButton, 0, 0);
			ConnectedNewDesignButtonsGridVar.Add(JoinRoomNewButton, 1, 0);
			ConnectedNewDesignButtonsGridVar.Add(RetrieveMatchNewButton, 0, 1);

			// The delayed-games view is taken out of its starting parent so that its Parent
			// becomes null. HandleNewDesignDelayedGamesOrUnlockLayoutParent only adds a view whose
			// Parent is null. On phone, the inner layout is freed from its scroll view. Elsewhere,
			// the whole scroll view is removed from its grid.
			if (PlatformTool.IsPhone)
			{
				DelayedGamesMainLayoutScrollViewVar.Content = null;
			}
			else
			{
				DesktopDelayedGamesMainGridLayoutVar.Children.Remove(DelayedGamesMainLayoutScrollViewVar);
			}

			DelayedGamesMainLayoutVar.Padding = 0;

			UpdateNewDesignButtonsLayout();
		}

		/// <summary>
		/// The match buttons need an identified licencie, or a subscribed non-licencie, plus a live
		/// online client. Example: a non-licencie who is identified and online but not subscribed
		/// sees the connected grid with all three buttons disabled.
		/// </summary>
		void UpdateOnlineGameButtonsEnability()
		{
			bool isMobileLicencieIdentified = Connector.IsMobileLicencieIdentified;
			bool isNotLicencieIdentified = Connector.IsNotLicencieIdentified;
			bool isNotLicencieSubscribed = Connector.IsNotLicencieSubscribed;
			
			bool isOnlineConnected = IsOnlineClientConnected;

			bool areOnlineButtonsEnabled = (isMobileLicencieIdentified || (isNotLicencieIdentified && isNotLicencieSubscribed)) && isOnlineConnected;

			CreateRoomNewButton.IsButtonEnabled = areOnlineButtonsEnabled;
			JoinRoomNewButton.IsButtonEnabled = areOnlineButtonsEnabled;
			RetrieveMatchNewButton.IsButtonEnabled = areOnlineButtonsEnabled;
		}

		/// <summary>
		/// An unsubscribed player is sent to account login first; anyone else goes straight to the
		/// subscription offers.
		/// </summary>
		void UnlockClassiJeuMatchButton_OnClicked(object sender, EventArgs e)
		{
			if (SecurityTool.IsUnsubscribedPlayer)
			{
				ShowDialog(MobileAccountLoginDialog.NewInstance());
			}
			else
			{
				ShowDialog(SubscribeOffersDialog.NewInstance());
			}
		}

		void IamNotLicensedButton_OnClicked(object sender, EventArgs e)
		{
			ShowDialog(MobileAccountLoginDialog.NewInstance());
		}

		void PlayFreelyButton_OnClicked(object sender, EventArgs e)
		{


			PlayFreely();
		}

		void IamLicensedButton_OnClicked(object sender, EventArgs e)
		{
			TryLogInMobileLicencie();
		}

		void TryLogInMobileLicencie()
		{
			IdentifyPlayer(IdentificationType.MyLicencie, false);
		}

		void DisplayIAmLicencieExplanationDialog()
		{
			BaseAskDialog dialog = SimpleAskDialog.NewInstance(this, "Je suis licencié(e)",
				"Si vous êtes licencié(e), déconnectez-vous de votre compte non-licencié et " +
				"reconnectez-vous avec les identifiants de votre espace \"Ma Fiche\".", "i_am_licencie_explanation_dialog", false);

			dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "OK", () =>
			{
				dialog.Dismiss();
			});

			// Logging out comes before closing the dialog. The OK button only closes it.
			dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Se déconnecter", () =>
			{
				DisconnectManuallyFromAccount(false);
				dialog.Dismiss();
			});

			ShowDialog(dialog);
		}

		/// <summary>
		/// The positive button opens the delayed-game flow and the neutral one the live room flow.
		/// Both handlers get a null sender and null args.
		/// </summary>
		void CreateMobileRoomButton_OnClicked(object sender, EventArgs e)
		{
			BaseAskDialog dialog = SimpleAskDialog.NewInstanceCrossToQuit(this, "Type de partie",
				"Choisissez si vous voulez jouer une partie en direct ou en différé.", "live_or_delayed_game_dialog", true);

			dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Jouer en différé", () =>
			{
				PlayDelayedGameRoomButton_OnClicked(null, null);
			});

			dialog.SetButton(BaseAskDialog.ButtonType.NEUTRAL, "Jouer en direct", () =>
			{
				ConnectedMenu.CreateRoomButton_OnClicked(null, null);
			});

			ShowDialog(dialog);
		}

		/// <summary>
		/// In these flags, &amp;&amp; binds tighter than ||. Examples: an unsubscribed free player
		/// gets showConnected true and the other two false. An identified licencie who is offline
		/// gets showNotConnected true and the other two false.
		/// </summary>
		void UpdateNewDesignButtonsLayout()
		{
			bool isFreePlayer = SecurityTool.IsUnsubscribedPlayer;
			bool isMobileLicencieIdentified = Connector.IsMobileLicencieIdentified;
			bool isNotLicencieIdentified = Connector.IsNotLicencieIdentified;
			bool isNotLicencieSubscribed = Connector.IsNotLicencieSubscribed;
			bool isOnlineConnected = IsOnlineClientConnected;
			
			bool showNotIdentified = !isMobileLicencieIdentified && !isNotLicencieIdentified && !isFreePlayer;
			bool showNotConnected = (isMobileLicencieIdentified || isNotLicencieIdentified && isNotLicencieSubscribed) && !isOnlineConnected;
			bool showConnected = isMobileLicencieIdentified && isOnlineConnected || isFreePlayer || isNotLicencieIdentified && (!isNotLicencieSubscribed || isOnlineConnected);
	
			// A three-way XOR is true when an odd number of the flags are set, so this checks the
			// count of shown grids is odd.
			AssertTool.AssertIsTrue(showNotIdentified ^ showNotConnected ^ showConnected);

			NotIdentifiedNewDesignButtonsGridVar.IsVisible = showNotIdentified;
			NotConnectedNewDesignButtonsGridVar.IsVisible = showNotConnected;
			ConnectedNewDesignButtonsGridVar.IsVisible = showConnected;

			// These run after the grids' visibility is set, because the training and delayed-games
			// placement depends on the same connected/online state.
			UpdateFreeGamesStillLayout();
			HandleTrainingButtonParent(showConnected);
			HandleNewDesignDelayedGamesOrUnlockLayoutParent();
			UpdateOnlineGameButtonsEnability();
		}

		/// <summary>
		/// The remaining-games label shows only during free play, and its text is refreshed only
		/// while it is shown.
		/// </summary>
		void UpdateFreeGamesStillLayout()
		{
			bool isPlayingFreeGames = Connector.IsPlayingFreeGames;

			FreeGamesStillLabelVar.IsVisible = isPlayingFreeGames;

			if (isPlayingFreeGames)
			{
				UpdateFreeGamesStillText();
			}
		}

		void UpdateFreeGamesStillText()
		{
			FreeGamesStillLabelVar.Text = "Parties gratuites restantes : "
				+ SecurityTool.StillFreeGamesToPlayNumber;
		}

		/// <summary>
		/// The training button sits in whichever of the two grids is in use. It is moved only when
		/// it has no parent or sits in the other grid, so a repeat call does nothing.
		/// </summary>
		private void HandleTrainingButtonParent(bool displayConnectedLayout)
		{
			if (displayConnectedLayout)
			{
				if (TrainingNewButton.Parent == null
					|| TrainingNewButton.Parent == NotConnectedNewDesignButtonsGridVar)
				{
					ConnectedNewDesignButtonsGridVar.Add(TrainingNewButton, 1, 1);
				}
			}
			else
			{
				if (TrainingNewButton.Parent == null
					|| TrainingNewButton.Parent == ConnectedNewDesignButtonsGridVar)
				{
					NotConnectedNewDesignButtonsGridVar.Add(TrainingNewButton, 0, 1);
				}
			}
		}

		/// <summary>
		/// The connected grid has one slot that shows delayed games when online and the unlock
		/// button when offline. On phone the slot is column 0, row 2, spanning both columns.
		/// Elsewhere it is column 2, row 0, and delayed games also spans both rows.
		/// </summary>
		private void HandleNewDesignDelayedGamesOrUnlockLayoutParent()
		{
			int columnIndex = PlatformTool.IsPhone ? 0 : 2;
			int rowIndex = PlatformTool.IsPhone ? 2 : 0;
			var delayedGamesLayout = PlatformTool.IsPhone ? DelayedGamesMainLayoutVar : (View)DelayedGamesMainLayoutScrollViewVar;

			if (IsOnlineClientConnected)
			{
				if (delayedGamesLayout.Parent == null)
				{
					ConnectedNewDesignButtonsGridVar.Add(delayedGamesLayout, columnIndex, rowIndex);

					if (PlatformTool.IsPhone)
					{
						Grid.SetColumnSpan(delayedGamesLayout, 2);
					}
					else
					{
						Grid.SetRowSpan(delayedGamesLayout, 2);
					}
				}

				// Removing a view that is not a child leaves the grid unchanged, so this runs on
				// every update without a check.
				ConnectedNewDesignButtonsGridVar.Children.Remove(UnlockButton);
			}
			else
			{
				if (UnlockButton.Parent == null)
				{
					ConnectedNewDesignButtonsGridVar.Add(UnlockButton,
						columnIndex, rowIndex);

					if (PlatformTool.IsPhone)
					{
						Grid.SetColumnSpan(UnlockButton, 2);
					}
				}

				ConnectedNewDesignButtonsGridVar.Children.Remove(delayedGamesLayout);
			}
		}

		// COMMON HANDLERS

		static MainMenuNewButton CreateNewMenuButton(string title, string text, string iconName,
			EventHandler buttonAction, Color? backgroundColor = null)
		{
			// The width is 90% of the screen width in dp, capped at 320 on phone and 260
			// otherwise. Example: a 360 dp phone gives min(324, 320) = 320, and a 300 dp phone
			// gives 270.
			var containerWidth = Math.Min(ScreenTool.PxToDp(ScreenTool.GetDefaultResolutionPx().Width) * 0.9,
					PlatformTool.IsPhone ? 320 : 260);

			var newButton = new MainMenuNewButton(title, text, iconName, 120,
				containerWidth, true, backgroundColor);

			newButton.Clicked += buttonAction;

			return newButton;
		}

		static void WhitelistCheckBox_OnClicked(object sender, EventArgs e)
		{
			IsWhitelistEnabled = ((CustomCheckBox)sender).IsChecked;
		}

		/// <summary>
		/// Ranked matches can only be turned on while matches are enabled and the server is not in
		/// maintenance. The new flags are then sent to ClassicServer if one exists.
		/// </summary>
		void MatchCheckBox_OnClicked(object sender, EventArgs e)
		{
			IsMatchEnabled = ((CustomCheckBox)sender).IsChecked;
			UpdateRankedMatchCheckBoxUi(IsMatchEnabled && !IsRennetoServerInMaintenance);

			ClassicServer?.MaintenanceStateChanged(IsMatchEnabled, IsRankedMatchEnabled, IsRennetoServerInMaintenance,
					RennetoServerMaintenanceStartTime);
		}

		static void RankedMatchCheckBox_OnClicked(object sender, EventArgs e)
		{
			IsRankedMatchEnabled = ((CustomCheckBox)sender).IsChecked;

			ClassicServer?.MaintenanceStateChanged(IsMatchEnabled, IsRankedMatchEnabled, IsRennetoServerInMaintenance,
					RennetoServerMaintenanceStartTime);
		}

		/// <summary>
		/// Shared by the start and end timers of a scheduled maintenance, so one Cancel stops both.
		/// </summary>
		CancellationTokenSource MaintenanceToken { get; set; }

		void FfscServerMaintenanceCheckBox_OnClicked(object sender, EventArgs e)
		{
			// bypass auto revert
			bool isChecked = ((CustomCheckBox)sender).IsChecked;

			// The box is set back to its state before the click. Closing any of the dialogs below
			// therefore leaves it as it was, and it only changes when the maintenance state is
			// applied.
			RennetoServerMaintenanceCheckBox.SetChecked(!isChecked);

			if (isChecked)
			{
				// Checking the box either starts maintenance at once, when the file asks for it,
				// or schedules it from the file's dates once the admin confirms.
				ParseMaintenanceDateAndDisplayDialog((startNow, startDate, endDate) =>
				{
					if (startNow)
					{
						EnableMaintenance(true);

						var dialog = BaseOkDialog.NewInstance("La maintenance a été activée et devra être //arrêtée manuellement//.",
							"maintenance_started_now_dialog", true);

						ShowDialog(dialog);
					}
					else
					{
						DelayMaintenanceStart(startDate.Value, endDate.Value);
					}
				});
			}
			else
			{
				// Stopping a running maintenance and removing a scheduled one both go through
				// EnableMaintenance(false), which also cancels the pending timers.
				void CancelMaintenance()
				{
					EnableMaintenance(false);
				}

				// If maintenance is neither running nor scheduled, unchecking shows no dialog, and
				// the box was already set back above.
				if (IsRennetoServerInMaintenance)
				{
					var dialog = SimpleAskDialog.NewInstance(this, "Voulez-vous arrêter la maintenance ?",
						"stop_maintenance_dialog", true);

					dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Retour");
					dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Arrêter", CancelMaintenance);

					ShowDialog(dialog);
				}
				else if (IsRennetoServerMaintenanceScheduled)
				{
					var dialog = SimpleAskDialog.NewInstance(this, "Voulez-vous déprogrammer la maintenance prévue ?",
						"cancel_maintenance_start_dialog", true);

					dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Retour");
					dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Annuler", CancelMaintenance);

					ShowDialog(dialog);
				}
			}
		}

		/// <summary>
		/// Both spans are measured from now. Example: a start 2 days ahead and an end 3 days ahead
		/// wait 2 and 3 days, and the end timer goes on after the start fires.
		/// RennetoServerMaintenanceStartTime is set so the checkbox UI and the server see the
		/// planned start.
		/// </summary>
		void DelayMaintenanceStart(DateTime startDate, DateTime endDate)
		{
			var startSpan = startDate - DateTime.Now;
			var endSpan = endDate - DateTime.Now;

			MaintenanceToken = new CancellationTokenSource();

			DelayUiThreadAction(startSpan, TriggerMaintenanceStart, MaintenanceToken);
			DelayUiThreadAction(endSpan, TriggerMaintenanceEnd, MaintenanceToken);

			RennetoServerMaintenanceStartTime = startDate;

			UpdateMaintenanceCheckBoxUi();

			ClassicServer?.MaintenanceStateChanged(IsMatchEnabled, IsRankedMatchEnabled, IsRennetoServerInMaintenance,
					RennetoServerMaintenanceStartTime);
		}

		/// <summary>
		/// DelayTool waits an int of milliseconds, at most about 24.8 days: a longer span (a start may
		/// be up to 100 days ahead) is waited in steps of that length.
		/// </summary>
		static void DelayUiThreadAction(TimeSpan span, Action action, CancellationTokenSource token)
		{
			// Example: a 30-day span first waits int.MaxValue ms (about 24.8 days), then calls
			// itself with the remaining ~5.2 days, which fits in one wait and runs the action.
			var stepMs = (int)Math.Min(span.TotalMilliseconds, int.MaxValue);
			DelayTool.DelayUiThreadAction(stepMs, span.TotalMilliseconds > int.MaxValue
				? () => DelayUiThreadAction(span - TimeSpan.FromMilliseconds(stepMs), action, token) : action, token);
		}

		void TriggerMaintenanceStart()
		{
			EnableMaintenance(true);

			var dialog = BaseOkDialog.NewInstance("La maintenance a été activée automatiquement.",
				"maintenance_started_automatically_dialog", true);

			ShowDialog(dialog);
		}

		void TriggerMaintenanceEnd()
		{
			EnableMaintenance(false);

			// The auto-start notice is closed if it is still open, so it is not left on screen
			// beside the end notice.
			FindDialogById("maintenance_started_automatically_dialog")?.Dismiss();

			var dialog = BaseOkDialog.NewInstance("La maintenance a été arrêtée automatiquement.",
				"maintenance_end_automatically_dialog", true);

			ShowDialog(dialog);
		}

		/// <summary>
		/// Only disabling cancels the pending timers and clears the start time. Enabling keeps the
		/// end timer, so a scheduled maintenance still stops on its own.
		/// </summary>
		void EnableMaintenance(bool enable)
		{
			if (!enable)
			{
				MaintenanceToken?.Cancel();
				RennetoServerMaintenanceStartTime = null;
			}

			IsRennetoServerInMaintenance = enable;
			UpdateRankedMatchCheckBoxUi(IsMatchEnabled && !IsRennetoServerInMaintenance);
			UpdateMaintenanceCheckBoxUi();

			ClassicServer?.MaintenanceStateChanged(IsMatchEnabled, IsRankedMatchEnabled, IsRennetoServerInMaintenance,
					RennetoServerMaintenanceStartTime);
		}

		/// <summary>
		/// If the file does not exist, no dialog is shown at all. If it exists and is not the '#'
		/// form, the dates are checked in order: present, end not before start, start not in the
		/// past, start under 100 days ahead, and length under 7 days. The first failed check shows
		/// its message. Example: a start 10 days ahead lasting 3 days passes and asks for
		/// confirmation.
		/// </summary>
		void ParseMaintenanceDateAndDisplayDialog(Action<bool, DateTime?, DateTime?> validateAction)
		{
			var file = ClassicServer.GetServerMaintenanceTextFilePath;
			var showInvalidFileDialog = false;

			if (FileTool.DoesFileExist(file))
			{
				(DateTime? startDate, DateTime? endDate) = ParseMaintenanceDate(file, out bool askStartDirectly);
				showInvalidFileDialog = askStartDirectly;

				if (!askStartDirectly)
				{
					if (!startDate.HasValue || !endDate.HasValue)
					{
						var dialog = BaseOkDialog.NewInstance($"Le fichier {file} contient des dates invalides.",
							"invalid_maintenance_dates_dialog", true);

						ShowDialog(dialog);
					}
					else if (endDate < startDate)
					{
						var dialog = BaseOkDialog.NewInstance("La date de fin ne doit pas précéder la date de début.",
							"invalid_maintenance_dates_dialog", true);

						ShowDialog(dialog);
					}
					else if (startDate < DateTime.Now)
					{
						var dialog = BaseOkDialog.NewInstance("La date de début ne doit pas être dans le passé.",
							"invalid_maintenance_dates_dialog", true);

						ShowDialog(dialog);
					}
					else if ((startDate - DateTime.Now)?.TotalDays >= 100)
					{
						var dialog = BaseOkDialog.NewInstance("La date de début ne doit pas être si loin dans le futur.",
														"invalid_maintenance_dates_dialog", true);

						ShowDialog(dialog);
					}
					else if ((endDate - startDate)?.TotalDays >= 7)
					{
						var dialog = BaseOkDialog.NewInstance("La durée de maintenance ne doit pas être si longue.",
							"invalid_maintenance_dates_dialog", true);

						ShowDialog(dialog);
					}
					else
					{
						var dialog = SimpleAskDialog.NewInstance(this, $"Voulez-vous programmer la maintenance du //{DateTools.DateToString(startDate.Value, "dd/MM/yyyy HH:mm:ss")}// au //{DateTools.DateToString(endDate.Value, "dd/MM/yyyy HH:mm:ss")}// ?",
																"start_maintenance_now_dialog", true);

						dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Annuler");
						dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Programmer", () =>
						{
							validateAction(false, startDate.Value, endDate.Value);
						});

						ShowDialog(dialog);
					}
				}
			}

			// This dialog appears only when the file's first two lines both start with '#'.
			// Confirming calls validateAction with startNow true and no dates.
			if (showInvalidFileDialog)
			{
				var dialog = SimpleAskDialog.NewInstance(this, "Voulez-vous déclencher la maintenance tout de suite ?\n\n" +
					$"Si vous voulez la programmer, éditez le fichier //{ClassicServer.GetServerMaintenanceTextFilePath}// pour " +
					"qu'il ait deux lignes de la forme //dd/MM/yyyy HH:mm:ss//.",
																"start_maintenance_now_dialog", true);

				dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Annuler");
				dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Démarrer", () =>
				{
					validateAction(true, null, null);
				});

				ShowDialog(dialog);
			}
		}

		/// <summary>
		/// Any exception while reading or parsing is logged and gives (null, null) with
		/// askStartDirectly false, which the caller reports as invalid dates. An empty first or
		/// second line throws on the [0] index and ends up here. A file with fewer than two lines
		/// returns nulls without an exception.
		/// </summary>
		static (DateTime? startDate, DateTime? endDate) ParseMaintenanceDate(string filePath, out bool askStartDirectly)
		{
			askStartDirectly = false;

			try
			{
				DateTime? maintenanceStartDate = null;
				DateTime? maintenanceEndDate = null;

				var _lines = System.IO.File.ReadAllLines(filePath);

				if (_lines.Length >= 2)
				{
					// Both lines must start with '#' to ask for an immediate start. Lines beyond
					// the second are ignored.
					if (_lines[0][0] == '#' && _lines[1][0] == '#')
					{
						askStartDirectly = true;
					}
					else
					{
						string startDateStr = _lines[0];
						string endDateStr = _lines[1];

						maintenanceStartDate = DateTools.ConvertToDateTime(startDateStr, "dd/MM/yyyy HH:mm:ss");
						maintenanceEndDate = DateTools.ConvertToDateTime(endDateStr, "dd/MM/yyyy HH:mm:ss");
					}
				}

				return (maintenanceStartDate, maintenanceEndDate);
			}
			catch (Exception ex)
			{
				Logger.Log("ParseMaintenanceDate error: " + ex);

				return (null, null);
			}
		}

		/// <summary>
		/// This only stores the flag. Unlike the match and maintenance boxes, it sends nothing to
		/// ClassicServer.
		/// </summary>
		void ServerCheckCheckBox_OnClicked(object sender, EventArgs e)
		{
			IsServerCheckEnabled = ((CustomCheckBox)sender).IsChecked;
		}
	}
}
