using System;
using System.Collections.Generic;
using System.Linq;

namespace TalreLia.utils
{
    public static class ClueTypeHelper
    {
        /// <summary>
        /// Every clue a player can reveal, in ClueType's order.
        /// </summary>
        public static List<ClueType> AllValues => Enum.GetValues<ClueType>().ToList();
    }
}
