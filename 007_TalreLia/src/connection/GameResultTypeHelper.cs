/*
 * Converts game results to and from the keys "won", "lost" and "draw". The reverse lookup is built
 * on GetKey, so both directions share one mapping.
 */
using TalreLia.tools;
using System;

namespace TalreLia.connection {

    public static class GameResultTypeHelper {

        /// <summary>
        /// A null or unknown key, such as "WON", yields null rather than a default result.
        /// </summary>
        public static GameResultType? GetFromKey(string resultKey) {
            if(resultKey != null) {
                foreach(GameResultType type in Enum.GetValues(typeof(GameResultType))) {
                    if(GetKey(type).Equals(resultKey)) {
                        return type;
                    }
                }
            }
            return null;
        }

        public static string GetKey(GameResultType result) {
            switch(result) {
                case GameResultType.WON:
                    return "won";

                case GameResultType.LOST:
                    return "lost";

                case GameResultType.DRAW:
                    return "draw";

                default:
                    AssertTool.ShouldNotBeCalled();
                    return null;
            }
        }

    }

}
