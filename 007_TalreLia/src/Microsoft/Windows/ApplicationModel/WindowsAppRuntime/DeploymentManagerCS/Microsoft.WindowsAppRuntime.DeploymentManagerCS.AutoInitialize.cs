using System.Runtime.CompilerServices;
using Microsoft.Windows.ApplicationModel.WindowsAppRuntime;
using Microsoft.WindowsAppSDK.Runtime;
using Microsoft.WindowsAppSDK.Runtime.Packages;

#pragma warning disable 1591    // warning CS1591: Missing XML comment for publicly visible type or member

namespace Microsoft.Windows.ApplicationModel.WindowsAppRuntime.DeploymentManagerCS
{
    // This class is generated from the included AutoInitialize.tt file
    class AutoInitialize
    {
        // Note: Using an InternalsVisibleTo assembly, this type can be bypassed entirely. Simply access any property or method
        // in the Microsoft.WindowsAppSDK assembly to trigger the auto-initializer, e.g. Microsoft.WindowsAppSDK.Release.Channel
        internal static void AccessWindowsAppSDK()
        {
            // Options is rebuilt on every read, so each call gets a fresh instance with
            // OnErrorShowUI set.
            var result = DeploymentManager.Initialize(Options);
            if (result.Status != Microsoft.Windows.ApplicationModel.WindowsAppRuntime.DeploymentStatus.Ok)
            {
                // On any status other than Ok the process ends with the extended error's HRESULT
                // as exit code, so startup never continues without the runtime.
                System.Environment.Exit(result.ExtendedError.HResult);
                System.Environment.FailFast("WindowsAppRuntime.DeploymentManager.Initialize error 0x{hr:X}");
            }
        }

        internal static DeploymentInitializeOptions Options 
        {
            get // Use of only 'get' here is intentional. AutoInitialize will be written out in its entirety.
                // As such, 'set' is needs to be inaccessible and can not ever change.
            {
                // Only the value between the generated markers is produced per build; edits here
                // are replaced when the file is regenerated.
                DeploymentInitializeOptions options = new()
                {   // GENERATED_OPTIONS_BEGIN
                    OnErrorShowUI = true
                    // GENERATED_OPTIONS_END
                };
                return options;
            }
        }
    }
}
