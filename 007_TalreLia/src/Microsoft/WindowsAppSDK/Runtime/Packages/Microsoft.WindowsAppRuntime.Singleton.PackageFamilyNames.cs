namespace Microsoft.WindowsAppSDK.Runtime.Packages 
{
    // Package family names of the Microsoft.WindowsAppRuntime.Singleton framework packages
    internal class Singleton
    {
        // Package family name of the Microsoft.WindowsAppRuntime.Singleton framework
        internal const String PackageFamilyName = "MicrosoftCorporationII.WinAppRuntime.Singleton_8wekyb3d8bbwe";
    }
}
