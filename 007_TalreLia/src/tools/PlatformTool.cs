/*
 * Maps MAUI's DeviceInfo.Platform to a small enum of the four supported targets, caches it, and
 * builds the platform and form-factor checks used across the app on top of it. Phone versus tablet
 * is decided from the screen size through BasePage.ScreenTool, not from the platform.
 */
using System;
using TalreLia.pages;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

namespace TalreLia.tools
{
    public static class PlatformTool
    {
        public enum CustomDeviceType
        {
            Windows, MacOs, Android, Ios
        }
        
        private static CustomDeviceType? _currentDeviceType;
        /// <summary>
        /// Detects the platform lazily and caches it. On a platform other than the four listed it
        /// stays null, so detection runs again on every call and the result is still null.
        /// </summary>
        public static CustomDeviceType? GetCurrentDeviceType()
        {
            if (_currentDeviceType == null)
                TryInitCurrentDeviceType();
            return _currentDeviceType;
        }

        private static void TryInitCurrentDeviceType()
        {
            if (DeviceInfo.Platform.Equals(DevicePlatform.WinUI))
                _currentDeviceType = CustomDeviceType.Windows;
            else if (DeviceInfo.Platform.Equals(DevicePlatform.Android))
                _currentDeviceType = CustomDeviceType.Android;
            else if (DeviceInfo.Platform.Equals(DevicePlatform.iOS))
                _currentDeviceType = CustomDeviceType.Ios;
            else if (DeviceInfo.Platform.Equals(DevicePlatform.MacCatalyst))
                _currentDeviceType = CustomDeviceType.MacOs;
        }

        public static bool IsWindows => GetCurrentDeviceType() == CustomDeviceType.Windows;
        public static bool IsAndroid => GetCurrentDeviceType() == CustomDeviceType.Android;
        public static bool IsIos => GetCurrentDeviceType() == CustomDeviceType.Ios;
        public static bool IsMacOs => GetCurrentDeviceType() == CustomDeviceType.MacOs;
        public static bool IsApple => IsIos || IsMacOs;
        public static bool IsDesktop => IsWindows || IsMacOs;
        /// <summary>
        /// The Xamarin.Forms WPF back end, which the MAUI build does not have.
        /// </summary>
        public static bool IsWpf => false;
        /// <summary>
        /// Defined as "not desktop", so an unrecognised platform (null type) counts as mobile.
        /// </summary>
        public static bool IsMobile => !IsDesktop;
        /// <summary>
        /// A mobile device counts as a phone only when ScreenTool reports a tiny screen. Every
        /// other mobile device is treated as a tablet.
        /// </summary>
        public static bool IsPhone => IsMobile && BasePage.ScreenTool.IsTinyScreen();
        public static bool IsTablet => IsMobile && !IsPhone;
    }
}
