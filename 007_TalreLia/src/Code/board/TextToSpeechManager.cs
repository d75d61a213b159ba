/*
 * Builds French spoken announcements for a letter game and plays them through the MAUI
 * text-to-speech service. InitAsync must run first: it collects the device's French voices and
 * picks one, and IsInit only turns true once a voice is chosen. The Get…SpeechText methods build
 * sentences from rack letters, words and scores, spelling each letter through a country name, and
 * most also return an estimated speaking time in milliseconds. PlayTts speaks a sentence, or, when
 * speech is off or no voice exists, just waits a delay, and then runs a completion action unless
 * its token was cancelled.
 */
using Microsoft.Maui.Media;
using TalreLia.game;
using TalreLia.utils;
using Locale = Microsoft.Maui.Media.Locale;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.board;
using static TalreLia.board.DirectionHelper;
using static TalreLia.tools.TextTool;
using TalreLia.tools;

namespace TalreLia.Code.board
{
    public static class TextToSpeechManager
    {
        /// <summary>
        /// Global switch read by PlayTts; when false, nothing is spoken and only the delayed
        /// completion action runs. InitAsync overwrites it on every call, even when no voice lookup
        /// is needed.
        /// </summary>
        public static bool IsSpeechEnabled { get; set; } = true;

        /// <summary>
        /// Message body for the dialog built by DisplayNoTtsDialog, shown when no French voice is
        /// available.
        /// </summary>
        public const string NO_VOCAL_SYNTHESIS_INSTALLED_TEXT =
            "Aucune synthèse vocale française n'est installée sur cet appareil.\n\nVous pouvez en installer une via les " +
            "paramètres de l'appareil, ou bien jouer la partie sans synthèse vocale."; 
        private const string STORED_LOCALE_NAME_KEY = "stored_local_name";

        /// <summary>
        /// Maximum of the 0.0 to 1.0 volume range accepted by SpeechOptions.
        /// </summary>
        public const float SPEECH_VOLUME = 1f;

        /// <summary>
        /// Filled by InitAsync with every voice whose language contains "fr", then sorted by name;
        /// the list is replaced with an empty one before each lookup.
        /// </summary>
        public static List<Locale> FrenchLocales { get; set; }

        /// <summary>
        /// Voice used by PlayTts; a null value means initialization has not finished or found no
        /// French voice.
        /// </summary>
        public static Locale SelectedLocale { get; set; }

        /// <summary>
        /// Name of the voice persisted in preferences; it reads null when nothing is stored, and
        /// InitAsync prefers the voice with this name over the platform default.
        /// </summary>
        public static string StoredLocaleName
        {
            get
            {
                return PreferencesHelper.GetStringFromPrefs(STORED_LOCALE_NAME_KEY, null);
            }
            set
            {
                PreferencesHelper.StoreStringInPrefs(STORED_LOCALE_NAME_KEY, value);
            }
        }

        /// <summary>
        /// Being async void, callers cannot await it, so they must poll IsInit to learn when a
        /// voice is ready. The lookup runs only when there is no list or no selected voice, so
        /// repeated calls after success just update IsSpeechEnabled.
        /// </summary>
        public static async void InitAsync(bool isSpeechEnabled)
        {
            IsSpeechEnabled = isSpeechEnabled;
            if (FrenchLocales == null || FrenchLocales.Count == 0 || SelectedLocale == null)
            {
                FrenchLocales = new List<Locale>();
                try
                {
                    var frenchAppVoices = await TextToSpeech.Default.GetLocalesAsync();
                    foreach (var locale in frenchAppVoices)
                    {
                        // Lower-casing the language makes the "fr" test case-insensitive, so any
                        // French regional voice qualifies.
                        if (locale.Language.ToLower().Contains("fr"))
                        {
                            FrenchLocales.Add(locale);
                            // The stored-name check is not guarded by SelectedLocale == null, so a
                            // saved voice wins even if a platform default was picked earlier in
                            // the loop.
                            if (StoredLocaleName != null && StoredLocaleName.Equals(locale.Name))
                            {
                                SelectedLocale = locale;
                            }
                            // Platform defaults apply only while nothing is chosen: on Windows a
                            // voice whose name contains "paul", on Android the first voice whose
                            // country is "fr".
                            if (SelectedLocale == null)
                            {
                                if (PlatformTool.IsWindows)
                                {
                                    if (locale.Name.Contains("paul", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        SelectedLocale = locale;
                                    }
                                }
                                else if (PlatformTool.IsAndroid && locale.Country.ToLower().Equals("fr"))
                                {
                                    SelectedLocale = locale;
                                }
                            }
                        }
                    }
                    if (FrenchLocales.Count > 0)
                    {
                        FrenchLocales.Sort(new VoicesComparer());
                        // When neither the stored name nor a platform rule matched, the
                        // alphabetically first French voice is chosen.
                        if (SelectedLocale == null)
                        {
                            SelectedLocale = FrenchLocales[0];
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log("TextToSpeechManager.InitAsync error: " + ex);
                }
            }
        }

        public static bool IsInit
        {
            get
            {
                return SelectedLocale != null;
            }
        }

        /// <summary>
        /// Maps a letter to a country or region name starting with that letter, so listeners can
        /// tell similar-sounding letters apart. Only uppercase A to Z and the space (the blank
        /// tile, read "Joker") are handled; any other character reaches ShouldNotBeCalled and
        /// returns null.
        /// </summary>
        private static string GetCountry(char letter)
        {
            switch (letter)
            {
                case 'A':
                    return "Algérie";
                case 'B':
                    return "Belgique";
                case 'C':
                    return "Canada";
                case 'D':
                    return "Danemark";
                case 'E':
                    return "Égypte";
                case 'F':
                    return "France";
                case 'G':
                    return "Grèce";
                case 'H':
                    return "Hongrie";
                case 'I':
                    return "Italie";
                case 'J':
                    return "Jordanie";
                case 'K':
                    return "Kenya";
                case 'L':
                    return "Luxembourg";
                case 'M':
                    return "Maroc";
                case 'N':
                    return "Norvège";
                case 'O':
                    return "Océanie";
                case 'P':
                    return "Portugal";
                case 'Q':
                    return "Québec";
                case 'R':
                    return "Roumanie";
                case 'S':
                    return "Suisse";
                case 'T':
                    return "Tunisie";
                case 'U':
                    return "Uruguay";
                case 'V':
                    return "Vénézuéla";
                case 'W':
                    return "Wallonie";
                case 'X':
                    return "Xénophon";
                case 'Y':
                    return "Yougoslavie";
                case 'Z':
                    return "Zambie";
                case ' ':
                    return "Joker";
                default:
                    AssertTool.ShouldNotBeCalled();
                    return null;
            }
        }

        /// <summary>
        /// Callers receive the end of speech through endAction, not a returned task. The action
        /// runs only if cancellationTokenSource has not been cancelled by then, so cancelling the
        /// source both stops the speech and suppresses the callback.
        /// </summary>
        public static void PlayTts(string speech, CancellationTokenSource cancellationTokenSource, Action endAction = null, int defaultDelayMs = 0)
        {
            // With speech disabled, the defaultDelayMs wait stands in for the speech so that flows
            // chained on endAction still advance.
            if (!IsSpeechEnabled)
            {
                if (endAction != null)
                {
                    DelayTool.DelayUiThreadAction(defaultDelayMs, () =>
                    {
                        if (!cancellationTokenSource.IsCancellationRequested)
                        {
                            endAction();
                        }
                    });
                }
                return;
            }

            if (SelectedLocale != null)
            {   
                var settings = new SpeechOptions()
                {
                    Pitch = 1.0f, // 0.0 - 2.0
                    Volume = SPEECH_VOLUME, // 0.0 - 1.0
                    Locale = SelectedLocale
                };
                // TaskScheduler.FromCurrentSynchronizationContext throws when the calling thread
                // has no synchronization context, so this must be called from a thread such as the
                // UI thread. The continuation runs whether the speech completed, faulted or was
                // cancelled, and the cancellation check inside filters out the cancelled case.
                TextToSpeech.Default.SpeakAsync(speech, settings, cancellationTokenSource.Token).ContinueWith(a =>
                {
                    PlatformDependant.RunOnUiThread(() =>
                    {
                        if (!cancellationTokenSource.IsCancellationRequested)
                        {
                            endAction?.Invoke();
                        }
                    });
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else if (endAction != null)
            {
                DelayTool.DelayUiThreadAction(defaultDelayMs, () =>
                {
                    if (!cancellationTokenSource.IsCancellationRequested)
                    {
                        endAction();
                    }
                });
            }
        }

        /// <summary>
        /// Builds the sentence describing the letters kept from the previous round. speechTimeMs
        /// adds fixed amounts per phrase and one second per letter. Example: NEW_LETTERS with kept
        /// letters A and B gives "Votre reliquat est composé de deux lettres : Algérie, Belgique.
        /// Vous ajoutez : " and 3000 + 2 × 1000 + 2000 = 7000 ms. pulledLettersNumber is spoken
        /// only for REJECT.
        /// </summary>
        public static string GetReliquateSpeechText(IList<char> reliquateLetters, int pulledLettersNumber, NewRoundType roundType, out int speechTimeMs)
        {
            var speech = "";
            speechTimeMs = 0;

            // With nothing kept, the first round just says "Vous prenez : " (1500 ms); later
            // rounds also say the reserve is empty (3000 ms more).
            if (reliquateLetters.Count == 0)
            {
                speech = (roundType == NewRoundType.FIRST_ROUND ? "" : "Vous n'avez aucune lettre au reliquat. ") + "Vous prenez : ";
                speechTimeMs += (roundType == NewRoundType.FIRST_ROUND ? 0 : 3000) + 1500;
            }
            else
            {
                speech = (roundType == NewRoundType.REJECT ? "Vous rejetez votre reliquat qui " : "Votre reliquat ") +
                "est composé de " + NumToText(reliquateLetters.Count, true) + " lettres : ";
                speechTimeMs += (roundType == NewRoundType.REJECT ? 2000 : 1000) + 2000;

                for (var i = 0; i < reliquateLetters.Count; i++)
                {
                    var letter = reliquateLetters[i];
                    speech += (i > 0 ? ", " : "") + GetCountry(letter);
                    speechTimeMs += 1000;
                }
                speech += ". ";
                switch (roundType)
                {
                    case NewRoundType.REJECT:
                        speech += "Voici " + pulledLettersNumber.ToString() + " nouvelles lettres : ";
                        speechTimeMs += 3000;
                        break;
                    case NewRoundType.NO_NEW_LETTERS:
                        speech += "Il n'y a plus de lettres dans le sac.";
                        speechTimeMs += 3000;
                        break;
                    default:
                        speech += "Vous ajoutez : ";
                        speechTimeMs += 2000;
                        break;
                }
            }
            return speech;
        }

        /// <summary>
        /// Announces the rack grouped by letter, in order of first appearance, with a count before
        /// letters seen more than once. Above 60 in timeSettings.Time, letters are spoken as
        /// country names, otherwise as bare letters. Example with A, E, A, blank and Time 60: "Vous
        /// jouez avec : deux A, E, joker, chrono." and 1500 + (500 + 700) + 700 + 900 + 1000 = 5300
        /// ms.
        /// </summary>
        public static string GetLettersSumupSpeechText(IList<char> sumUpLetters, TimeSettings timeSettings, out int speechTimeMs)
        {
            string speech = "Vous jouez avec : ";                
            speechTimeMs = 1500;

            // lettersNumbers holds the count of each letter, and foundLetters keeps the order in
            // which letters first appear; the speaking order comes from foundLetters.
            var lettersNumbers = new Dictionary<char, int>();
            var foundLetters = new List<char>();
            foreach (var lastOne in sumUpLetters)
            {
                if (!foundLetters.Contains(lastOne))
                {
                    foundLetters.Add(lastOne);
                }
            }
            foreach (var lastOne in sumUpLetters)
            {
                if (!lettersNumbers.TryAdd(lastOne, 1))
                {
                    lettersNumbers[lastOne]++;
                }
            }
            var sortedLetters = foundLetters.ToArray();
            for (var i = 0; i < sortedLetters.Length; i++)
            {
                var letter = sortedLetters[i];
                speech += i > 0 ? ", " : "";
                speech += lettersNumbers[letter] > 1 ? NumToText(lettersNumbers[letter]) + " " : "";
                speechTimeMs += lettersNumbers[letter] > 1 ? 500 : 0;
                speech += timeSettings.Time > 60 ? GetCountry(letter) : letter == ' ' ? "joker" : GetRawLetterSpeech(letter);
                speechTimeMs += timeSettings.Time > 60 ? 900 : letter == ' ' ? 900 : 700;
            }
            speech += ", chrono.";
            speechTimeMs += 1000;

            return speech;
        }

        /// <summary>
        /// Spells 1 to 15 in French, with feminine only changing 1 to "une"; any other value,
        /// including 0 or 16, is returned as digits.
        /// </summary>
        private static string NumToText(int num, bool feminine = false)
        {
            switch (num)
            {
                case 1: return "un" + (feminine ? "e" : "");
                case 2: return "deux";
                case 3: return "trois";
                case 4: return "quatre";
                case 5: return "cinq";
                case 6: return "six";
                case 7: return "sept";
                case 8: return "huit";
                case 9: return "neuf";
                case 10: return "dix";
                case 11: return "onze";
                case 12: return "douze";
                case 13: return "treize";
                case 14: return "quatorze";
                case 15: return "quinze";
                default: return num.ToString();
            }
        }

        /// <summary>
        /// Example: 'E' gives "Égypte, E" and the blank gives "Joker, lettre blanche".
        /// </summary>
        public static string GetLetterSpeechText(char letter)
        {
            return GetCountry(letter) + ", " + (letter == ' ' ? "lettre blanche" : GetRawLetterSpeech(letter));
        }

        /// <summary>
        /// Only Y is spelled out ("i grec"); every other letter is passed as the character itself
        /// for the voice to read.
        /// </summary>
        private static string GetRawLetterSpeech(char letter)
        {
            return (letter == 'Y' ? "i grec" : letter.ToString());
        }

        /// <summary>
        /// Announces the best word: optional joker values, points, direction, starting square, the
        /// word, then its letters one by one. Each joker is read as "un X de &lt;country&gt;",
        /// joined with ", " and " et " before the last. Time is 1500, plus 2000 and 2000 per joker
        /// when jokers exist, plus 6000, plus 750 per letter; a four-letter word without joker
        /// gives 1500 + 6000 + 3000 = 10500 ms.
        /// </summary>
        public static string GetTopWordSpeechText(NewWord word, string accentuatedWord, out int speechTimeMs)
        {
            var speech = "C'est terminé. ";
            speechTimeMs = 1500;
            if (word.ContainsJoker)
            {
                bool isSeveralJokers = word.JokerReplacementLettersIndices.Count > 1;
                speech += (isSeveralJokers ? "Vos jokers seront" : "Votre joker sera");
                speechTimeMs += 2000;

                for (int i = 0; i < word.JokerReplacementLetters.Count; i++)
                {
                    var letter = word.JokerReplacementLetters[i];
                    speech += (i == 0 ? " " : i == word.JokerReplacementLetters.Count - 1 ? " et " : ", ") +
                        "un " + GetRawLetterSpeech(letter) + " de " + GetCountry(letter);
                    speechTimeMs += 2000;
                }
                speech += ". ";
            }

            speech += "Pour " + HandlePlural(word.Points, false, "point");
            speech += ", " + (word.Direction == Direction.VERTICAL ? "verticalement" : "horizontalement");
            speech += " en " + word.StartingSquare.ToTts();
            speech += " : " + accentuatedWord + ", ";
            speechTimeMs += 6000;

            for (var i = 0; i < word.Word.Length; i++)
            {
                var letter = word.Word[i];
                speech += (i > 0 ? ", " : "") +  GetRawLetterSpeech(letter);
                speechTimeMs += 750;
            }
            speech += ".";
            return speech;
        }

        /// <summary>
        /// Short recap of the best word, with a fixed 4000 ms estimate whatever its length.
        /// </summary>
        public static string GetTopWordSumupSpeechText(NewWord word, string accentuatedWord, out int speechTimeMs)
        {
            var speech = accentuatedWord + ", " + word.StartingSquare.ToTts() + ", " + HandlePlural(word.Points, false, "point") + ".";
            speechTimeMs = 4000;
            return speech;
        }

        /// <summary>
        /// Final summary sentence; no speaking time is estimated for it.
        /// </summary>
        public static string GetGameEndedText(int roundsNumber, int totalScore)
        {
            var speech = "Vous avez joué une partie en " + HandlePlural(roundsNumber, false, "coup") +
                " de " + HandlePlural(totalScore, true, "point") + ".";
            return speech;
        }

        /// <summary>
        /// le text-to-speech français de Windows 11 ne comprend pas certains mots du dico,
        /// du coup on remplace ceux-ci par des écritures phonétiques qui donnent le bon résultat
        /// </summary>
        public static string HandleWordSpecialCases(string accentuatedWord)
        {
            // Matching is exact and case-sensitive, so only the uppercase forms listed are
            // replaced; any other word is returned unchanged.
            switch (accentuatedWord)
            {
                case "BLUEJEAN":
                case "BLUEJEANS":
                    return "BLOUDJINE";
                case "DOLMAN":
                case "DOLMANS":
                    return "DOLMANE";
                case "GAGMAN":
                case "GAGMANS":
                    return "GAGMANE";
                case "GAN":
                case "GANS":
                    return "GANE";
                case "HOOLIGAN":
                case "HOOLIGANS":
                    return "HOULIGANE";
                case "HUMAGE":
                case "HUMAGES":
                    return "HUE MAGE";
                case "IMAN":
                case "IMANS":
                    return "IMANE";
                case "KIRPAN":
                case "KIRPANS":
                    return "KIRP AN";
                case "OESTRONE":
                case "OESTRONES":
                    return "EUH STRONE";
                case "SYLIS":
                    return "SYLI";
                case "XI":
                    return "KSI";
                default:
                    return accentuatedWord;
            }
        }

        /// <summary>
        /// Tells the user no French voice exists. "Retour" only refreshes the start button of
        /// gameStartDialog, while "Jouer quand même" runs startGameAction, so the game then goes on
        /// through the delay path of PlayTts.
        /// </summary>
        public static void DisplayNoTtsDialog(GameStartDialog gameStartDialog, BasePage page, Action startGameAction)
        {
            var noVocalDialog = SimpleAskDialog.NewInstance(page, NO_VOCAL_SYNTHESIS_INSTALLED_TEXT, "no_tts_installed_dialog", true);
            noVocalDialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Retour", () =>
            {
                gameStartDialog.UpdateStartButton();
            }, false);
            noVocalDialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Jouer quand même", startGameAction, false);
            page.ShowDialog(noVocalDialog);
        }

        /// <summary>
        /// Orders voices by Name with the culture-sensitive string comparison, so the fallback
        /// choice in InitAsync is the first voice by that ordering.
        /// </summary>
        private class VoicesComparer : IComparer<Locale>
        {
            public int Compare(Locale l1, Locale l2)
            {
                return l1.Name.CompareTo(l2.Name);
            }
        }

        /// <summary>
        /// Selects the wording of GetReliquateSpeechText: FIRST_ROUND omits the empty-reserve
        /// sentence, REJECT changes the opening and announces the number of new letters,
        /// NO_NEW_LETTERS ends with the empty bag, and NEW_LETTERS uses the default "Vous ajoutez :
        /// ".
        /// </summary>
        public enum NewRoundType
        {
            FIRST_ROUND = 0,
            NEW_LETTERS = 1,
            REJECT = 2,
            NO_NEW_LETTERS = 3,
        }
    }
}
