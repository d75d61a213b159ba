/*
 * Supplies the TalreLia variant's version and names. AppVersion comes from the installed package
 * identity as Major.Minor.Build, for example 2.5.13 for package version 2.5.13.0.
 */
namespace TalreLia.WPF;

public class WpfTalreLiaDependant : WpfDependant
{
    public override string AppVersion {
	    get
	    {
		    Windows.ApplicationModel.PackageVersion version = Windows.ApplicationModel.Package.Current.Id.Version;
		    return $"{version.Major}.{version.Minor}.{version.Build}" ?? "";
	    }
    }

    public override string AppVersionString => AppVersion;
    public override string ContractedAppName => Options.ContractedAppName;
    public override string OnlineModeVersion => Options.BattleVersion;
    private string BattleVersionStr => "-battle_" + OnlineModeVersion;
}
