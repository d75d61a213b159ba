namespace Microsoft.WindowsAppSDK.Runtime.Packages 
{
    // Package family names of the Microsoft.WindowsAppRuntime.Main framework packages
    internal class Main
    {
        // Package family name of the Microsoft.WindowsAppRuntime.Main framework
        internal const String PackageFamilyName = "MicrosoftCorporationII.WinAppRuntime.Main.1.7_8wekyb3d8bbwe";
    }
}
