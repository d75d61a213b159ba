/*
 * Sets the waiting dialog's message from whether every online player is ready and whether the game
 * is known locally.
 */
using System.CodeDom.Compiler;
using SQLite;
using TalreLia.classes;
using TalreLia.classes.Online;
using TalreLia.db;
using TalreLia.db.Models;
using TalreLia.pages;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class WaitForOnlinePlayersProgressDialog : ProgressDialog
{
	public void UpdateMessage(bool isEveryoneReadyToStart)
	{
		if (isEveryoneReadyToStart)
		{
			// The ready message needs a SignalR client and a local ServerGame row whose ServerId
			// matches its GameId; otherwise the opponent-joined text is shown even when everyone
			// is ready.
			if (APIWrapper.Client is SignalRClient signalRClient)
			{
				SQLiteConnection connection = ServerGame.GetDatabaseConnection();
				int id = connection
					.Table<ServerGame>()
					.FirstOrDefault(sg => sg.ServerId == signalRClient.GameId)?
					.Id ?? default;
				// A missing row yields Id 0 through ?? default, so a row whose Id is 0 also counts
				// as missing.
				if (id != default)
				{
					Message = "Tous les joueurs actuellement connectés sont prêts.\n\n"
					          + "Vous avez désormais la possibilité de rejoindre la partie pendant " +
					          "5 minutes, ou de démarrer avec les joueurs actuellement connectés   " +
					          "maintenant.";
					return;
				}
			}
		}
		Message = "Un adversaire à rejoint la partie, il est désormais " +
		          "connecté et se prépare à jouer. Il peut voir que la partie " +
		          "commencera lorsqu’un adversaire aura rejoint la partie, " +
		          "ou bien dès lors que la partie a été démarée par l’un des joueurs. " +
		          "C’est à vous de décider quand lancer la partie.\n\n" +
		          "Vous pouvez quitter la partie dans quelques secondes si le lancement " +
		          "met trop de temps à arriver.";
	}
}
