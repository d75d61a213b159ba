/*
 * Reads the Mac's hardware serial number from the I/O Registry through direct P/Invoke calls into
 * IOKit and CoreFoundation. GetMacId finds the platform expert device, reads its
 * IOPlatformSerialNumber property as a CFString, and copies that into a managed string through a
 * fixed 256-byte buffer. Each failure it checks for ends in an empty string rather than an
 * exception, and every IOKit or CoreFoundation object it creates is released before it returns.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace TalreLia.Code;

public static class MacIdHelper
{
    /// <summary>
    /// A master port of zero selects the default port, which is what GetMacId passes.
    /// </summary>
    [DllImport("/System/Library/Frameworks/IOKit.framework/IOKit", EntryPoint = "IOServiceGetMatchingService")]
    private static extern nint IOServiceGetMatchingService(nint masterPort, nint matching);

    [DllImport("/System/Library/Frameworks/IOKit.framework/IOKit", EntryPoint = "IOServiceMatching")]
    private static extern nint IOServiceMatching(string s);

    [DllImport("/System/Library/Frameworks/IOKit.framework/IOKit", EntryPoint = "IORegistryEntryCreateCFProperty")]
    private static extern nint IORegistryEntryCreateCFProperty(
        nint entry,
        nint key,
        nint allocator,
        uint options);

    [DllImport("/System/Library/Frameworks/IOKit.framework/IOKit", EntryPoint = "IOObjectRelease")]
    private static extern int IOObjectRelease(nint obj);

    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation",
        EntryPoint = "CFStringCreateWithCString")]
    private static extern nint CFStringCreateWithCString(nint alloc, string str, uint encoding);

    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation",
        EntryPoint = "CFStringGetCString")]
    private static extern bool CFStringGetCString(
        nint theString,
        StringBuilder buffer,
        nint bufferSize,
        uint encoding);

    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRelease")]
    private static extern void CFRelease(nint cf);

    /// <summary>
    /// The CoreFoundation UTF-8 encoding value, used both to build the key string and to copy the
    /// serial number out.
    /// </summary>
    private const uint kCFStringEncodingUTF8 = 0x08000100;

    public static string GetMacId()
    {
        nint matchingDict;
        try
        {
            matchingDict = IOServiceMatching("IOPlatformExpertDevice");
        }
        catch (DllNotFoundException)
        {
            // No IOKit on this machine: no serial number either.
            return string.Empty;
        }
        if (matchingDict == IntPtr.Zero)
            return string.Empty;

        // IOKit consumes one reference to the matching dictionary in this call, so matchingDict is
        // never released here on any path.
        var platformExpert = IOServiceGetMatchingService(IntPtr.Zero, matchingDict);
        if (platformExpert == IntPtr.Zero)
            return string.Empty;

        // The registry lookup needs its key as a CFString; it is created here and released right
        // after the property read.
        var keyCFString = CFStringCreateWithCString(IntPtr.Zero, "IOPlatformSerialNumber", kCFStringEncodingUTF8);
        if (keyCFString == IntPtr.Zero)
        {
            IOObjectRelease(platformExpert);
            return string.Empty;
        }

        // The returned CFString follows the Create rule, so the caller owns it and must release
        // it, which happens once its text has been copied.
        var serialNumberCFString = IORegistryEntryCreateCFProperty(platformExpert, keyCFString, IntPtr.Zero, 0);
        CFRelease(keyCFString);
        IOObjectRelease(platformExpert);

        if (serialNumberCFString == IntPtr.Zero)
            return string.Empty;

        // The 256 bytes include the terminating zero. A serial that does not fit makes
        // CFStringGetCString return false, and the method then returns an empty string.
        var buffer = new StringBuilder(256);
        var success = CFStringGetCString(serialNumberCFString, buffer, 256, kCFStringEncodingUTF8);
        CFRelease(serialNumberCFString);

        return success ? buffer.ToString() : string.Empty;
    }
}
