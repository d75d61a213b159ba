namespace Microsoft.WindowsAppSDK.Runtime.Packages.DDLM 
{
    // Package family name of the x86 DDLM package
    internal class X86
    {
        // Package family name
        internal const String PackageFamilyName = "Microsoft.WinAppRuntime.DDLM.7000.522.1444.0-x8_8wekyb3d8bbwe";
    }

    // Package family name of the x64 DDLM package
    internal class X64
    {
        // Package family name
        internal const String PackageFamilyName = "Microsoft.WinAppRuntime.DDLM.7000.522.1444.0-x6_8wekyb3d8bbwe";
    }

    // Package family name of the ARM64 DDLM package
    internal class Arm64
    {
        // Package family name
        internal const String PackageFamilyName = "Microsoft.WinAppRuntime.DDLM.7000.522.1444.0-a6_8wekyb3d8bbwe";
    }
}
