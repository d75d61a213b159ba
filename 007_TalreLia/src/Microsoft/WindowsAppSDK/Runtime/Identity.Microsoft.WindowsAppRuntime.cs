namespace Microsoft.WindowsAppSDK.Runtime 
{
    // WindowsAppRuntime Package and Assembly Identity
    internal class Identity
    {
        // This is the identity and software signing (MSAFT) certificate publisher
        internal const String Publisher = "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US";

        // This is the identity and software signing (MSAFT) certificate PublisherId
        internal const String PublisherId = "8wekyb3d8bbwe";
    }
}
