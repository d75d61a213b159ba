/*
 * Builds flag sets for saves: every WhatToStoreFlag value, or the given flags with duplicates
 * dropped; each call returns a new set.
 */
namespace TalreLia.save;

public static class WhatToStoreHelper
{
    // Properties
    public static ISet<WhatToStoreFlag> AllValues =>
        new HashSet<WhatToStoreFlag>(Enum.GetValues(typeof(WhatToStoreFlag)).Cast<WhatToStoreFlag>());

    // Public methods
    public static ISet<WhatToStoreFlag> Of(params WhatToStoreFlag[] flags) => new HashSet<WhatToStoreFlag>(flags);
}
