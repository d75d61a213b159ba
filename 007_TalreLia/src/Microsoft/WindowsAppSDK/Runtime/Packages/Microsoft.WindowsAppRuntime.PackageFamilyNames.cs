namespace Microsoft.WindowsAppSDK.Runtime.Packages 
{
    // Package family names of the Microsoft.WindowsAppRuntime framework packages
    internal class Framework
    {
        // Package family name of the Microsoft.WindowsAppRuntime framework
        internal const String PackageFamilyName = "Microsoft.WindowsAppRuntime.1.7_8wekyb3d8bbwe";
    }
}
