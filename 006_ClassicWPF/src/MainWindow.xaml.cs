/*
 * Hosts the Xamarin.Forms Classic app inside a WPF window: the constructor loads the XAML,
 * initialises Forms, loads the shared app, then wires keyboard, closing and unhandled-exception
 * handlers. Keyboard and closing events go to WpfClassicListenerHelper, and errors are written
 * through Logger.TryForceLog.
 */
using TalreLia.pages;
using System;
using Classic.WPF.utils;
using TalreLia.tools;
using TalreLia.utils;
using Xamarin.Forms;
using Xamarin.Forms.Platform.WPF;
using Logger = TalreLia.utils.Logger;

namespace Classic.WPF
{
    /// <summary>
    /// Logique d'interaction pour MainWindow.xaml
    /// </summary> 
    public partial class MainWindow : FormsApplicationPage
    {
        public MainWindow()
        {
            // A failure anywhere in setup is logged instead of thrown, so handlers after the
            // failing step are not attached.
            try
            {
                InitializeComponent();
                // Forms.Init must run before LoadApplication builds Forms pages.
                Forms.Init();
                LoadApplication(new Classic.App());

                if (PlatformTool.IsMobile)
                {
                    WindowState = System.Windows.WindowState.Normal;
                }

                // The window cannot be resized below 700 by 700.
                MinWidth = 700;
                MinHeight = 700;

                PreviewKeyDown += WpfClassicListenerHelper.OnKeyDown;
                Closing += WpfClassicListenerHelper.OnAppClosing;
                // Catches exceptions no other handler caught, on any thread of the process.
                AppDomain.CurrentDomain.UnhandledException += LogGlobalException;
                
                TryInitFirebaseAdmin();
            }
            catch (Exception e)
            {
                LogException("ClassiJeu opening error.\n", e);
            }
        }
        
        private static void TryInitFirebaseAdmin()
        {
        }

        private static void LogGlobalException(object sender, UnhandledExceptionEventArgs e)
        {
            Logger.TryForceLog(e.ExceptionObject.ToString());
        }
        
        private static void LogException(string name, Exception e)
        {
            Logger.TryForceLog(e.ToString());
        }

        private static void KillProcess()
        {
            try
            {
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
            catch (Exception e)
            {
                Logger.TryForceLog("CLASSIC ERROR | KillProcess error: " + e);
            }
        }
    }
}
