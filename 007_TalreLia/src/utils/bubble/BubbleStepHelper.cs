/*
 * Tracks which help bubbles the player has acknowledged by storing one boolean preference per
 * bubble step. Each step is tagged with the game types it appears in. The public methods walk
 * every BubbleStep value, filter by those tags, and either write true or remove the step's key.
 * GetKey supplies the preference key, so marking, resetting and any reader of these preferences
 * must agree on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLia.tools;

namespace TalreLia.utils.bubble
{
    public static class BubbleStepHelper
    {
        /// <summary>
        /// Marks as seen each step tagged with the given type. For example, FREE_TRAINING marks
        /// CHECK_WORD and SAVE_WORD but not CLUES.
        /// </summary>
        public static void SetHasBeenValidated(BubbleType typeToReset)
        {
            foreach (BubbleStep step in Enum.GetValues(typeof(BubbleStep)))
            {
                // Steps not tagged with the type keep whatever value they already had.
                if (GetBubbleType(step).Contains(typeToReset))
                    PreferencesHelper.StoreBooleanInPrefs(GetKey(step), true);
            }
        }

        /// <summary>
        /// Removes the stored key of each step tagged with the given type, so those bubbles count
        /// as unseen again. Keys are per step, not per type, so a shared step is reset for all its
        /// types: resetting CLASSIC_TOPPING also clears MENU for free training.
        /// </summary>
        public static void Reset(BubbleType typesToReset)
        { 
            foreach(BubbleStep step in Enum.GetValues(typeof(BubbleStep)))
            {
                if(GetBubbleType(step).Contains(typesToReset))
                    PreferencesHelper.RemoveKeys(GetKey(step));
            }
        }

        /// <summary>
        /// This works like the reset by bubble type, but selects steps through CorrespondsTo, so
        /// one training mode can cover several bubble types.
        /// </summary>
        public static void Reset(TrainingMode modeToReset)
        {
            foreach (BubbleStep step in Enum.GetValues(typeof(BubbleStep)))
            {
                if (CorrespondsTo(step, modeToReset))
                    PreferencesHelper.RemoveKeys(GetKey(step));
            }
        }

        /// <summary>
        /// TOPPING matches a step tagged with either topping type, while FREE_TRAINING and CLASSIC
        /// each check a single type. An unknown mode asserts and matches nothing.
        /// </summary>
        private static bool CorrespondsTo(BubbleStep bubbleStep, TrainingMode modeToReset)
        {
            switch (modeToReset)
            {
                case TrainingMode.FREE_TRAINING:
                    return GetBubbleType(bubbleStep).Contains(BubbleType.FREE_TRAINING);
                case TrainingMode.TOPPING:
                    List<BubbleType> types = GetBubbleType(bubbleStep);
                    return types.Contains(BubbleType.TALRELIA_TOPPING) || types.Contains(BubbleType.CLASSIC_TOPPING);
                case TrainingMode.CLASSIC:
                    return GetBubbleType(bubbleStep).Contains(BubbleType.CLASSIC);
                default:
                    AssertTool.ShouldNotBeCalled();
                    return false;
            }
        }

        /// <summary>
        /// Each call builds a new list. Every BubbleStep value needs a case here, because the loops
        /// above call Contains on the result and the default branch returns null.
        /// </summary>
        private static List<BubbleType> GetBubbleType(BubbleStep bubbleStep)
        {
            switch (bubbleStep)
            {
                // These steps are shown in free training and in both topping variants, like the
                // group below.
                case BubbleStep.CHECK_WORD:
                case BubbleStep.MENU:
                    return new List<BubbleType>() { BubbleType.FREE_TRAINING, BubbleType.CLASSIC_TOPPING, BubbleType.TALRELIA_TOPPING };
                case BubbleStep.ALERTS:
                case BubbleStep.INSERT_WORD:
                case BubbleStep.BACKSPACE:
                case BubbleStep.TAKE_BACK_ALL_LETTERS:
                case BubbleStep.VALIDATE_WORD:
                case BubbleStep.REPLAY_HIDE_LIST:
                case BubbleStep.GAME_ENDED:
                    return new List<BubbleType>() { BubbleType.FREE_TRAINING, BubbleType.CLASSIC_TOPPING, BubbleType.TALRELIA_TOPPING };
                // These steps appear in free training only.
                case BubbleStep.BEST_WORDS_LIST:
                case BubbleStep.BEST_WORDS_LIST_EXPANDED:
                case BubbleStep.GO_TO_NEXT_ROUND:
                case BubbleStep.SAVE_WORD:
                case BubbleStep.SAVED_WORD:
                    return new List<BubbleType>() { BubbleType.FREE_TRAINING };
                // These steps appear in both topping variants but not in free training.
                case BubbleStep.INVALID_WORD_VALIDATED:
                case BubbleStep.VALID_WORD_VALIDATED:
                case BubbleStep.TOPPING_ROUND_ENDED:
                    return new List<BubbleType>() { BubbleType.CLASSIC_TOPPING, BubbleType.TALRELIA_TOPPING };
                // These steps appear in TALRELIA_TOPPING only.
                case BubbleStep.TOPPING_TALRELIA_EXPLANATION:
                case BubbleStep.DISPLAY_CLUES_LIST:
                case BubbleStep.CLUES:
                    return new List<BubbleType>() { BubbleType.TALRELIA_TOPPING };
                default:
                    AssertTool.ShouldNotBeCalled();
                    return null;
            }
        }

        /// <summary>
        /// These strings are the names under which acknowledgement is stored, so renaming one makes
        /// an already acknowledged bubble appear again. An unknown step asserts and returns null.
        /// </summary>
        public static string GetKey(BubbleStep bubbleStep)
        {
            switch (bubbleStep)
            {
                case BubbleStep.CHECK_WORD:
                    return "CHECK_WORD_OK_KEY";
                case BubbleStep.MENU:
                    return "MENU_OK_KEY";
                case BubbleStep.ALERTS:
                    return "ALERTS_BUBBLE_OK_KEY";
                case BubbleStep.INSERT_WORD:
                    return "INSERT_WORD_OK_KEY";
                case BubbleStep.BACKSPACE:
                    return "BACKSPACE_BUBBLE_OK_KEY";
                case BubbleStep.TAKE_BACK_ALL_LETTERS:
                    return "TAKE_BACK_WORD_BUBBLE_OK_KEY";
                case BubbleStep.VALIDATE_WORD:
                    return "VALIDATE_WORD_BUBBLE_OK_KEY";
                case BubbleStep.BEST_WORDS_LIST:
                    return "BEST_WORDS_LIST_OK_KEY";
                case BubbleStep.BEST_WORDS_LIST_EXPANDED:
                    return "BEST_WORDS_LIST_EXPANDED_OK_KEY";
                case BubbleStep.GO_TO_NEXT_ROUND:
                    return "GO_TO_NEXT_ROUND_OK_KEY";
                case BubbleStep.SAVE_WORD:
                    return "SAVE_WORD_OK_KEY";
                case BubbleStep.SAVED_WORD:
                    return "SAVED_WORD_OK_KEY";
                case BubbleStep.INVALID_WORD_VALIDATED:
                    return "INVALID_WORD_VALIDATED_BUBBLE_OK_KEY";
                case BubbleStep.VALID_WORD_VALIDATED:
                    return "VALID_WORD_VALIDATED_BUBBLE_OK_KEY";
                case BubbleStep.TOPPING_ROUND_ENDED:
                    return "TOPPING_ROUND_ENDED_BUBBLE_OK_KEY";
                case BubbleStep.GAME_ENDED:
                    return "GAME_ENDED_BUBBLE_OK_KEY";
                case BubbleStep.REPLAY_HIDE_LIST:
                    return "REPLAY_HIDE_LIST_BUBBLE_OK_KEY";
                case BubbleStep.TOPPING_TALRELIA_EXPLANATION:
                    return "TOPPING_TALRELIA_EXPLANATION_BUBBLE_OK_KEY";
                case BubbleStep.DISPLAY_CLUES_LIST:
                    return "DISPLAY_CLUES_LIST_BUBBLE_OK_KEY";
                case BubbleStep.CLUES:
                    return "CLUES_BUBBLE_OK_KEY";
                default:
                    AssertTool.ShouldNotBeCalled();
                    return null;
            }
        }


    }
}
