namespace TalreLia.utils
{
    /// <summary>
    /// What a player identifies for. DUPLI_IMP, the default, is the licensed player's own login.
    /// </summary>
    public enum IdentificationType
    {
        DUPLI_IMP,
        BATTLE,
        CLASSIC,
        ONLINE_GAME,
        TOURNAMENT,
        // Classic: the "Je suis licencié(e)" login, and the server checker's guest login.
        MyLicencie,
        GUEST_SERVER_CHECKER
    }
}
