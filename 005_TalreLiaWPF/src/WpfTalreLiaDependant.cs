/*
 * Fixes the version and naming for the TalreLia build. The version is a constant, the names and
 * online version come from Options, and one TalreLiaPaths instance is created per object.
 */
using TalreLia.utils;

namespace TalreLia.WPF
{
    public class WpfTalreLiaDependant : WpfDependant
    {
        private const string BASE_TALRELIA_VERSION = "8.6.3";

        public override string AppVersion => BASE_TALRELIA_VERSION;
        public override string AppVersionString => AppVersion;

        public override string ContractedAppName => Options.ContractedAppName;

        public override string OnlineModeVersion => Options.BattleVersion;
        private string BattleVersionStr => "-battle_" + OnlineModeVersion;

        public override BasePaths Paths { get; } = new TalreLiaPaths();
    }
}
