/*
 * Maps each option of the options menu to a French label, a preferences key string, a default
 * value that for some options depends on the platform, and a longer French explanation, and pushes
 * a changed option onto an open BoardPage. All five methods switch over the same nineteen
 * OptionsMenuItem values. A newly added value therefore needs a case in every one of them:
 * otherwise GetDisplayName lands in its default branch and the other four throw
 * ArgumentOutOfRangeException.
 */
using TalreLia.pages;
using TalreLia.tools;

namespace TalreLia.utils {
    public static class OptionsMenuItemHelper {
        /// <summary>
        /// Returns the short label for an option as a fixed French string; only
        /// INCREASE_TILES_SPACE is built at call time, from the platform.
        /// </summary>
        public static string GetDisplayName(OptionsMenuItem optionsMenuItem) {
            switch (optionsMenuItem) {
                case OptionsMenuItem.KEEP_SCREEN_ON:
                    return "Laisser l'écran allumé";
                case OptionsMenuItem.ENABLE_ALERTS_SOUND:
                    return "Alertes sonores";
                case OptionsMenuItem.ENABLE_ALERTS_VIBRATION:
                    return "Alerte (vibreur)";
                case OptionsMenuItem.DISPLAY_ALPHANUMERIC:
                    return "Repères alphanumériques";
                case OptionsMenuItem.SORT_LETTERS_ALPHABETICALLY:
                    return "Tri alphabétique des tirages";
                case OptionsMenuItem.DISPLAY_BONUS_CASES_TEXT:
                    return "Affichage des case bonus";
                case OptionsMenuItem.ENABLE_AUTOMATIC_PAUSE:
                    return "Pause automatique";
                case OptionsMenuItem.SIMPLIFIED_ENTRY:
                    return "Saisie simplifiée";
                case OptionsMenuItem.SIMPLIFIED_VALIDATION:
                    return "Validation simplifiée";
                case OptionsMenuItem.RIGHT_CLICK_FOR_VERTICAL_ENTRY:
                    return "Clic droit pour mot vertical";
                case OptionsMenuItem.SELECTED_WORD_HIGHLIGHT:
                    return "Mettre le top en valeur";
                case OptionsMenuItem.LETTERS_ABOVE_BOARD:
                    return "Tirage au-dessus du plateau";
                case OptionsMenuItem.ALWAYS_DISPLAY_RELIQUATE:
                    return "Toujours afficher le reliquat";
                case OptionsMenuItem.INCREASE_HAND_LETTERS_SIZE:
                    return "Agrandir les lettres du tirage";
                case OptionsMenuItem.SMOOTH_COLORS:
                    return "Couleurs alternatives";
                case OptionsMenuItem.REDUCE_BOARD_SIZE:
                    return "Réduire la taille du plateau";
                case OptionsMenuItem.FULL_SCREEN:
                    return "Afficher en plein écran";
                case OptionsMenuItem.INCREASE_TILES_SPACE:
                    // On Windows the verb is Lisser, elsewhere Augmenter. This matches
                    // EnableOption, which on Windows also updates the grid's layout rounding for
                    // this option.
                    return (PlatformTool.IsWindows ? "Lisser" : "Augmenter") + " l'espace inter-cases";
                case OptionsMenuItem.SORT_BATTLE_PLAYERS_BY_SCORE:
                    return "Classer par score";
                default:
                    // Unlike the other switches here, an unlisted value does not throw directly.
                    // It calls AssertTool.ShouldNotBeCalled and, if that returns, the label is
                    // null, so callers can receive null.
                    AssertTool.ShouldNotBeCalled();
                    return null;
            }
        }

        public static string GetPreferencesKey(OptionsMenuItem optionsMenuItem) {
            // Each option maps to its own key string, and the keys do not follow the enum names
            // one to one: FULL_SCREEN gives display_in_full_screen_key and ENABLE_ALERTS_VIBRATION
            // gives enable_alert_vibrate_key. Look a key up here rather than deriving it from the
            // name.
            return optionsMenuItem switch {
                OptionsMenuItem.KEEP_SCREEN_ON => "keep_screen_on_key",
                OptionsMenuItem.ENABLE_ALERTS_SOUND => "enable_alert_sound_key",
                OptionsMenuItem.ENABLE_ALERTS_VIBRATION => "enable_alert_vibrate_key",
                OptionsMenuItem.DISPLAY_ALPHANUMERIC => "should_display_alphanumeric_key",
                OptionsMenuItem.SORT_LETTERS_ALPHABETICALLY => "enable_letters_alphabetic_sorting_key",
                OptionsMenuItem.DISPLAY_BONUS_CASES_TEXT => "display_cases_bonuses_key",
                OptionsMenuItem.ENABLE_AUTOMATIC_PAUSE => "automatic_pause_key",
                OptionsMenuItem.SIMPLIFIED_ENTRY => "enable_simplified_entry_key",
                OptionsMenuItem.SIMPLIFIED_VALIDATION => "enable_simplified_validation_key",
                OptionsMenuItem.RIGHT_CLICK_FOR_VERTICAL_ENTRY => "right_click_for_vertical_entry_key",
                OptionsMenuItem.SELECTED_WORD_HIGHLIGHT => "selected_word_highlight_key",
                OptionsMenuItem.LETTERS_ABOVE_BOARD => "letters_above_board_key",
                OptionsMenuItem.ALWAYS_DISPLAY_RELIQUATE => "always_display_reliquate_key",
                OptionsMenuItem.INCREASE_HAND_LETTERS_SIZE => "increase_hand_letters_size_key",
                OptionsMenuItem.SMOOTH_COLORS => "smooth_colors_key",
                OptionsMenuItem.REDUCE_BOARD_SIZE => "reduce_board_size_key",
                OptionsMenuItem.FULL_SCREEN => "display_in_full_screen_key",
                OptionsMenuItem.INCREASE_TILES_SPACE => "increase_tile_space_key",
                OptionsMenuItem.SORT_BATTLE_PLAYERS_BY_SCORE => "sort_battle_players_by_score_key",
                _ => throw new System.ArgumentOutOfRangeException(nameof(optionsMenuItem), optionsMenuItem, null)
            };
        }

        /// <summary>
        /// Most defaults are constants, but four are read from the platform on every call, so the
        /// same option can default differently on different devices. On a phone,
        /// DISPLAY_ALPHANUMERIC is !IsPhone, so false. LETTERS_ABOVE_BOARD follows IsDesktop and
        /// INCREASE_HAND_LETTERS_SIZE follows IsMobile. FULL_SCREEN comes from
        /// BasePage.PlatformDependant.ShouldHideSystemBarsByDefault rather than from PlatformTool.
        /// </summary>
        public static bool GetDefaultValue(OptionsMenuItem optionsMenuItem) {
            return optionsMenuItem switch {
                OptionsMenuItem.KEEP_SCREEN_ON => true,
                OptionsMenuItem.ENABLE_ALERTS_SOUND => true,
                OptionsMenuItem.ENABLE_ALERTS_VIBRATION => true,
                OptionsMenuItem.DISPLAY_ALPHANUMERIC => !PlatformTool.IsPhone,
                OptionsMenuItem.SORT_LETTERS_ALPHABETICALLY => false,
                OptionsMenuItem.DISPLAY_BONUS_CASES_TEXT => true,
                OptionsMenuItem.ENABLE_AUTOMATIC_PAUSE => true,
                OptionsMenuItem.SIMPLIFIED_ENTRY => true,
                OptionsMenuItem.SIMPLIFIED_VALIDATION => true,
                OptionsMenuItem.RIGHT_CLICK_FOR_VERTICAL_ENTRY => true,
                OptionsMenuItem.SELECTED_WORD_HIGHLIGHT => true,
                OptionsMenuItem.LETTERS_ABOVE_BOARD => PlatformTool.IsDesktop,
                OptionsMenuItem.ALWAYS_DISPLAY_RELIQUATE => true,
                OptionsMenuItem.INCREASE_HAND_LETTERS_SIZE => PlatformTool.IsMobile,
                OptionsMenuItem.SMOOTH_COLORS => false,
                OptionsMenuItem.REDUCE_BOARD_SIZE => false,
                OptionsMenuItem.FULL_SCREEN => BasePage.PlatformDependant.ShouldHideSystemBarsByDefault,
                OptionsMenuItem.INCREASE_TILES_SPACE => false,
                OptionsMenuItem.SORT_BATTLE_PLAYERS_BY_SCORE => true,
                _ => throw new System.ArgumentOutOfRangeException(nameof(optionsMenuItem), optionsMenuItem, null)
            };
        }

        /// <summary>
        /// Applies an option's new state to the open board page. Only KEEP_SCREEN_ON,
        /// DISPLAY_ALPHANUMERIC and LETTERS_ABOVE_BOARD pass enable on; the other cases ignore it
        /// and call refresh methods. boardPage may be null only for KEEP_SCREEN_ON, FULL_SCREEN and
        /// the six options that do nothing, because every other case dereferences it.
        /// </summary>
        public static void EnableOption(BoardPage boardPage, OptionsMenuItem optionsMenuItem, bool enable) {
            switch (optionsMenuItem) {
                case OptionsMenuItem.SIMPLIFIED_VALIDATION:
                    boardPage.UpdateValidateButtonState();
                    break;

                case OptionsMenuItem.KEEP_SCREEN_ON:
                    // EnableKeepScreenOn is static on BoardPage, so this case does not touch the
                    // boardPage argument.
                    BoardPage.EnableKeepScreenOn(enable);
                    break;

                case OptionsMenuItem.DISPLAY_ALPHANUMERIC:
                    boardPage.UpdateDisplayAlphanumericUi(enable);
                    break;

                case OptionsMenuItem.DISPLAY_BONUS_CASES_TEXT:
                    // Bonus labels are drawn on board squares, so only the board is redrawn, not
                    // the hand.
                    boardPage.UpdateBoardUi();
                    break;

                // UpdateLayout runs after the hand position is changed, so the layout is computed
                // with the new arrangement; the remnant case below keeps the same order.
                case OptionsMenuItem.LETTERS_ABOVE_BOARD:
                    boardPage.UpdateOverallHandLayoutPosition(enable);
                    boardPage.UpdateLayout();
                    break;
                case OptionsMenuItem.ALWAYS_DISPLAY_RELIQUATE:
                    boardPage.UpdateAboveHandReliquate();
                    boardPage.UpdateLayout();
                    break;

                case OptionsMenuItem.INCREASE_HAND_LETTERS_SIZE:
                    boardPage.UpdateLayout();
                    break;

                // The colour set applies to board tiles, hand letters and the board background, so
                // all three are redrawn.
                case OptionsMenuItem.SMOOTH_COLORS:
                    boardPage.UpdateBoardUi();
                    boardPage.UpdateHandUi();
                    boardPage.UpdateBoardBackgroundColor();
                    break;

                case OptionsMenuItem.REDUCE_BOARD_SIZE:
                    boardPage.UpdateLayout();
                    break;

                case OptionsMenuItem.FULL_SCREEN:
                    // System bars belong to the platform layer rather than to the page;
                    // FULL_SCREEN's default is read from the same BasePage.PlatformDependant
                    // object.
                    BasePage.PlatformDependant.UpdateSystemBars();
                    break;

                case OptionsMenuItem.INCREASE_TILES_SPACE:
                    // Only on Windows is the grid's layout rounding updated before the relayout;
                    // other platforms just relayout.
                    if (PlatformTool.IsWindows) {
                        BoardPage.UpdateGridLayoutRounding(boardPage.BoardLettersGrid);
                    }
                    boardPage.UpdateLayout();
                    break;

                case OptionsMenuItem.SORT_BATTLE_PLAYERS_BY_SCORE:
                    boardPage.UpdateBattlePlayersSortUi();
                    break;

                case OptionsMenuItem.SORT_LETTERS_ALPHABETICALLY:
                    // Toggling alphabetical sorting either way attempts one click of the sort
                    // button, whatever the value of enable.
                    boardPage.TryClickOnSortLettersButton();
                    break;

                // These options need no immediate page update here. They must stay listed so that
                // toggling them does not reach the throwing default.
                case OptionsMenuItem.ENABLE_ALERTS_SOUND:
                case OptionsMenuItem.ENABLE_ALERTS_VIBRATION:
                case OptionsMenuItem.ENABLE_AUTOMATIC_PAUSE:
                case OptionsMenuItem.SIMPLIFIED_ENTRY:
                case OptionsMenuItem.RIGHT_CLICK_FOR_VERTICAL_ENTRY:
                case OptionsMenuItem.SELECTED_WORD_HIGHLIGHT:
                    break;

                default:
                    throw new System.ArgumentOutOfRangeException(nameof(optionsMenuItem), optionsMenuItem, null);
            }
        }

        /// <summary>
        /// Returns the long help text. Most entries are fixed French strings; two are built at call
        /// time.
        /// </summary>
        public static string GetExplanation(OptionsMenuItem optionsMenuItem) {
            // ENABLE_ALERTS_SOUND takes its text from the current page, which is cast to
            // BoardPage, so this needs a BoardPage to be current; another page type throws
            // InvalidCastException. FULL_SCREEN inserts PlatformDependant.AppName into its
            // sentence.
            return optionsMenuItem switch {
                OptionsMenuItem.KEEP_SCREEN_ON => "Par défaut, l'écran de votre appareil s'éteint au bout d'un certain temps si vous ne le touchez pas.\n\nCette option permet de laisser l'écran allumé constamment lorsque TalreLia est ouvert.",
                OptionsMenuItem.ENABLE_ALERTS_SOUND => ((BoardPage)PlatformDependant.CurrentPage).SoundAlertsMenuItemDescription,
                OptionsMenuItem.ENABLE_ALERTS_VIBRATION => "L'appareil vibre lorsque le temps est presque écoulé (20 secondes restantes lorsque le temps d'un tour est d'une minute, 30 secondes restantes pour un temps supérieur).",
                OptionsMenuItem.DISPLAY_ALPHANUMERIC => "Choisissez d'afficher ou non les repères alphanumériques autour du plateau.",
                OptionsMenuItem.SORT_LETTERS_ALPHABETICALLY => "Choisissez de trier automatiquement les lettres dans l'ordre alphabétique à chaque tirage.",
                OptionsMenuItem.DISPLAY_BONUS_CASES_TEXT => "Choisissez d'afficher ou non les bonus sur les cases de couleurs (LD, LT, MD, MT).",
                OptionsMenuItem.ENABLE_AUTOMATIC_PAUSE => "Choisissez de mettre automatiquement la partie en pause lorsque TalreLia n'est plus au premier plan ou que l'appareil se met en veille.",
                OptionsMenuItem.SIMPLIFIED_ENTRY => "Si la saisie simplifiée est activée, lorsque vous insérez un mot, vous n'avez pas besoin d'entrer les lettres qui sont déjà sur le plateau.\n\nÀ l'inverse, sans saisie simplifiée, il est nécessaire de taper toutes les lettres du mot.",
                OptionsMenuItem.SIMPLIFIED_VALIDATION => "En Partie d'entraînement, cette option change le comportement de la touche 'entrée' et du bouton de validation.\n\nSi elle est activée, l'action de valider propose de terminer le tour avec le mot actuellement entré.\nSi elle est désactivée, l'action de valider ajoute le mot à la liste des mots enregistrés.",
                OptionsMenuItem.RIGHT_CLICK_FOR_VERTICAL_ENTRY => "Lorsque cette option est activée, un clic droit sur une case vous permettra d'entrer directement un mot vertical.\nSi elle est désactivée, un clic droit sur le plateau désélectionnera la case de départ actuelle.",
                OptionsMenuItem.SELECTED_WORD_HIGHLIGHT => "Lorsque cette option est activée, le top est mis en valeur pendant un court instant à chaque fin de tour.",
                OptionsMenuItem.LETTERS_ABOVE_BOARD => "Lorsque cette option est activée, les lettres de la main sont placées au-dessus du plateau. Sinon, elles sont placées à droite du plateau (peut convenir pour les écrans plus petits).",
                OptionsMenuItem.ALWAYS_DISPLAY_RELIQUATE => "Lorsque cette option est activée, les lettres du reliquat sont toujours affichées en-dessous ou au-dessus du tirage.\nDans le cas contraire, le reliquat n'est pas affiché et un icône permet d'afficher temporairement le reliquat.",
                OptionsMenuItem.INCREASE_HAND_LETTERS_SIZE => "Lorsque cette option est activée, les lettres de la main sont agrandies. Sinon, elles font la même taille que les lettres du plateau.",
                OptionsMenuItem.SMOOTH_COLORS => "Lorsque cette option est activée, des couleurs plus douces sont utilisées pour les lettres et le plateau.",
                OptionsMenuItem.REDUCE_BOARD_SIZE => "Lorsque cette option est activée, le plateau est légèrement réduit. Cela peut améliorer l'insertion de mot sur les côtés du plateau et en haut, notamment sur les appareils dont l'écran est incurvé, ou qui permettent de revenir sur l'écran précédent avec un glissé de doigt qui part du bord gauche de l'écran.",
                OptionsMenuItem.FULL_SCREEN => "Lorsque cette option est activée, les barres d'Android (en haut et en bas) sont cachées pour que " + PlatformDependant.AppName + " soit affiché en plein écran.",
                OptionsMenuItem.INCREASE_TILES_SPACE => "Lorsque cette option est activée, l'espace entre les cases du plateau est épaissi.\nCette option est utile sur certains appareils lorsque les fines lignes n'apparaissent pas toutes.",
                OptionsMenuItem.SORT_BATTLE_PLAYERS_BY_SCORE => "Lorsque cette option est activée, les joueurs sont classés par score en Battle. Sinon, ils sont classés par ordre alphabétique.",
                _ => throw new System.ArgumentOutOfRangeException(nameof(optionsMenuItem), optionsMenuItem, null)
            };
        }
    }
}
