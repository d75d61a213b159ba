/*
 * Maps each explanation dialog type to the preferences key stored for it, and can clear all those
 * keys at once. GetKey is the single place where a type gets its key, and ResetAll passes every
 * enum value through it, so each new enum member needs its own case.
 */
using System;
using TalreLia.tools;

namespace TalreLia.utils
{
    public enum ExplanationDialogType
    {
        SET_TRAINING_HAND_DIALOG,
        CANCEL_CURRENT_ROUND_DIALOG,
        CHOOSE_TOP_WORD_DIALOG,
        INSERT_TEMPORARY_WORD_DIALOG,
        CHOOSE_AND_KEEP_OTHER_WORD_DIALOG,
        CHOOSE_AND_DONT_KEEP_OTHER_WORD_DIALOG,
        CHOOSE_AND_KEEP_ISO_TOP_WORD_DIALOG,
        MANUAL_TIRAGES_DIALOG,
        INSERT_CONTIGUOUS_LETTERS_DIALOG,
        INSERT_TIRAGE_IN_CHECK_WORD_DIALOG,
        DUPLICATE_TOURNAMENT_MODE_DIALOG
    }
    
    public static class ExplanationDialogHelper
    {
        public static string Message => "Ne plus afficher";

        public static string GetKey(ExplanationDialogType dialogType)
        {
            switch (dialogType)
            {
                case ExplanationDialogType.SET_TRAINING_HAND_DIALOG:
                    return "set_training_hand_dialog_key";
                case ExplanationDialogType.CANCEL_CURRENT_ROUND_DIALOG:
                    return "cancel_current_round_dialog_key";
                case ExplanationDialogType.CHOOSE_TOP_WORD_DIALOG:
                    return "choose_top_word_dialog_key";
                case ExplanationDialogType.INSERT_TEMPORARY_WORD_DIALOG:
                    return "insert_temporary_word_dialog_key";
                case ExplanationDialogType.CHOOSE_AND_KEEP_OTHER_WORD_DIALOG:
                    return "choose_and_keep_other_word_dialog_key";
                case ExplanationDialogType.CHOOSE_AND_DONT_KEEP_OTHER_WORD_DIALOG:
                    return "choose_and_dont_keep_other_word_dialog_key";
                case ExplanationDialogType.CHOOSE_AND_KEEP_ISO_TOP_WORD_DIALOG:
                    return "choose_and_keep_iso_top_word_dialog_key";
                case ExplanationDialogType.MANUAL_TIRAGES_DIALOG:
                    return "manual_tirages_dialog_key";
                case ExplanationDialogType.INSERT_CONTIGUOUS_LETTERS_DIALOG:
                    return "insert_contiguous_letters_dialog_key";
                case ExplanationDialogType.INSERT_TIRAGE_IN_CHECK_WORD_DIALOG:
                    return "insert_tirage_in_check_word_dialog_key";
                // This key drops the duplicate_ prefix that the enum name carries; changing any
                // returned string would leave values stored under the old key behind.
                case ExplanationDialogType.DUPLICATE_TOURNAMENT_MODE_DIALOG:
                    return "tournament_mode_dialog_key";
                // Only reached for a value outside the enum, such as a cast int; after
                // AssertTool.ShouldNotBeCalled it returns null.
                default:
                    AssertTool.ShouldNotBeCalled();
                    return null;
            }
        }

        public static void ResetAll()
        {
            // Enum.GetValues yields every defined member, so one pass removes the key of each
            // dialog type; a member with no case in GetKey would reach the default branch and pass
            // null to RemoveKeys.
            var dialogTypeValues = Enum.GetValues(typeof (ExplanationDialogType));
            
            foreach (var type in dialogTypeValues)
            {
                PreferencesHelper.RemoveKeys(GetKey((ExplanationDialogType) type));
            }
        }
    }
}
