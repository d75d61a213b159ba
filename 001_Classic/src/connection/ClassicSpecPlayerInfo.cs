/*
 * Classic-mode player info that only forwards the player id to its base and offers a cast of the
 * current page.
 */
using Classic.pages;

using TalreLia.connection.clientserver;
using TalreLia.pages;

using static TalreLia.pages.BasePage;

namespace Classic.connection
{
    public class ClassicSpecPlayerInfo : BaseSpecPlayerInfo
    {
        /// <summary>
        /// The cast throws when the current page is not a ClassicPage.
        /// </summary>
        private static ClassicPage ClassicPage => (ClassicPage) TalreLia.tools.PlatformDependant.CurrentPage;
		
        public ClassicSpecPlayerInfo(string playerId) : base(playerId)
        {
        }
    }
}
