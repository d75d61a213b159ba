/*
 * Runs Windows App SDK deployment initialization automatically when this assembly loads, by
 * handing off to the deployment manager's AccessWindowsAppSDK.
 */
using System.Runtime.CompilerServices;

#pragma warning disable 1591    // warning CS1591: Missing XML comment for publicly visible type or member

namespace Microsoft.Windows.ApplicationModel.WindowsAppRuntime.Common
{
    // This class is generated from the included AutoInitialize.tt file
    class AutoInitialize
    {
        /// <summary>
        /// ModuleInitializer makes the runtime call this method itself when the module initializes,
        /// so no explicit call is needed.
        /// </summary>
        [ModuleInitializer]
        internal static void InitializeWindowsAppSDK()
        {
            Microsoft.Windows.ApplicationModel.WindowsAppRuntime.DeploymentManagerCS.AutoInitialize.AccessWindowsAppSDK();
        }
    }
}
