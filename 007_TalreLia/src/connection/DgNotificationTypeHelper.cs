/*
 * Maps each notification type to its lowercase key string and back. GetFromKey finds a type by
 * passing every enum value through GetKey, so both directions come from one switch.
 */
using TalreLia.tools;
using System;

namespace TalreLia.connection {

    public static class DgNotificationTypeHelper {

        /// <summary>
        /// Returns null for a null key or one that no value maps to. Matching is exact and
        /// case-sensitive, so "Invitation" finds nothing.
        /// </summary>
        public static DgNotificationType? GetFromKey(string typeKey) {
            if(typeKey != null) {
                foreach(DgNotificationType type in Enum.GetValues(typeof(DgNotificationType))) {
                    if(GetKey(type).Equals(typeKey)) {
                        return type;
                    }
                }
            }
            return null;
        }

        public static string GetKey(DgNotificationType type) {
            switch(type) {
                case DgNotificationType.INVITATION:
                    return "invitation";

                case DgNotificationType.OPPONENT_PLAYED:
                    return "opponent_played";

                case DgNotificationType.OPPONENT_ASKED_CANCEL:
                    return "opponent_asked_cancel";

                case DgNotificationType.GAME_ENDED:
                    return "game_ended";

                case DgNotificationType.REMIND_TO_PLAY:
                    return "remind_to_play";

                case DgNotificationType.CAN_MAKE_OPP_ABANDON:
                    return "can_make_opp_abandon";

                // Each new enum value needs a case above, or GetFromKey cannot match it.
                default:
                    AssertTool.ShouldNotBeCalled();
                    return null;
            }
        }

    }

}
