/*
 * Gives each delayed-game cleaning type its action key, first trigger hour and repeat step in
 * hours. Each lookup throws ArgumentOutOfRangeException for a value with no case.
 */
using System;

namespace Classic.connection.serverbackup
{
    public static class DgCleaningTypeHelper
    {
        /// <summary>
        /// The key names the action in log messages and is distinct for each of the five types.
        /// </summary>
        public static string GetKey(DgCleaningType dgCleaningType)
        {
            switch (dgCleaningType)
            {
                case DgCleaningType.MM_WITHOUT_OPPONENT:
                    return "annuler_matchs_differes_sans_adversaire";
                case DgCleaningType.INACTIVE_MATCH:
                    return "annuler_matchs_inactifs";
                case DgCleaningType.NO_OPPONENT_ANSWER:
                    return "annuler_matchs_differes_sans_reponse";
				case DgCleaningType.REMIND_TO_PLAY:
					return "lister_matchs_differes_a_relancer";
				case DgCleaningType.CAN_FORCE_ABANDON:
					return "lister_matchs_differes_peut_forcer_abandon";
                default:
                    throw new ArgumentOutOfRangeException(nameof(dgCleaningType), dgCleaningType, null);
            }
        }

        /// <summary>
        /// Added repeatedly to the trigger hour to find the next run, so 24 means daily, 2 every
        /// two hours and 1 hourly.
        /// </summary>
        public static int GetTriggerHoursStep(DgCleaningType dgCleaningType)
        {
            switch (dgCleaningType)
            {
                case DgCleaningType.MM_WITHOUT_OPPONENT:
                    return 2;
                case DgCleaningType.INACTIVE_MATCH:
                case DgCleaningType.NO_OPPONENT_ANSWER:
					return 24;
					
				case DgCleaningType.REMIND_TO_PLAY:
				case DgCleaningType.CAN_FORCE_ABANDON:
					return 1;
				
				default:
                    throw new ArgumentOutOfRangeException(nameof(dgCleaningType), dgCleaningType, null);
            }
        }

        /// <summary>
        /// Hour of the day where stepping starts. Example: NO_OPPONENT_ANSWER starts at 5 with step
        /// 24, so it runs daily at 05:00, while REMIND_TO_PLAY starts at 0 with step 1, so it runs
        /// every hour on the hour.
        /// </summary>
        public static int GetTriggerHour(DgCleaningType dgCleaningType)
        {
            switch (dgCleaningType)
            {
                case DgCleaningType.MM_WITHOUT_OPPONENT:
                    return 0;
                case DgCleaningType.INACTIVE_MATCH:
                    return 4;
                case DgCleaningType.NO_OPPONENT_ANSWER:
					return 5;
				case DgCleaningType.REMIND_TO_PLAY:
				case DgCleaningType.CAN_FORCE_ABANDON:
					return 0;
				default:
					throw new ArgumentOutOfRangeException(nameof(dgCleaningType), dgCleaningType, null);
			}
        }
    }
}
