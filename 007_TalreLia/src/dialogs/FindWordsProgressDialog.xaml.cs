/*
 * Shows a progress dialog during the search for every possible word, with a waiting message that
 * adds a sentence when jokers are in play. UpdateMessageOptimizeTop later changes the title and
 * message of the same instance for the top-optimization phase.
 */
using Microsoft.Maui.Controls;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using CALVINEX.Gestures;
using EventHandler = System.EventHandler;
using Image = Microsoft.Maui.Controls.Image;
using Label = Microsoft.Maui.Controls.Label;

namespace TalreLia.dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FindWordsProgressDialog : ProgressDialog
    {
        public FindWordsProgressDialog(int jokersNumber) : base("Recherche de toutes les solutions", GetMessage(jokersNumber), "find_words_progress_dialog")
        {
            InitializeComponent();
        }

        public static new FindWordsProgressDialog NewInstance(BasePage basePage, int jokersNumber)
        {
            var view = new FindWordsProgressDialog(jokersNumber);
            view.Init();
            view.AdjustSize();
            return view;
        }

        /// <summary>
        /// This is static because the constructor's base initializer calls it before the instance
        /// exists. For 0 it returns only the waiting sentence; for 1 it adds "Avec 1 joker, ...";
        /// for 3 it adds "Avec 3 jokers, ..."; negative counts give the same result as 0.
        /// </summary>
        private static string GetMessage(int jokersNumber)
        {
            return "Veuillez patienter pendant la recherche de tous les mots possibles..." + (jokersNumber > 0 ? "\nAvec " + jokersNumber.ToString() + " joker" + (jokersNumber > 1 ? "s" : "") + ", il y a beaucoup plus de possibilités !" : "");
        }

        /// <summary>
        /// This updates the title and message of the dialog already on screen, so moving from the
        /// word search to choosing the top needs no new dialog.
        /// </summary>
        public void UpdateMessageOptimizeTop()
        {
            UpdateTitle("Optimisation du top");
            UpdateMessage("Veuillez patienter pendant la recherche du top le plus intéressant...");
        }
    }
}
