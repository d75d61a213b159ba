/*
 * Hosts the shared Xamarin.Forms application inside a WPF window. The constructor loads the XAML,
 * initializes Forms, loads the shared app, then attaches keyboard, closing and unhandled-exception
 * handlers. Any startup exception is logged and swallowed, so handlers placed after the failing
 * step stay unattached.
 */
using System;
using TalreLia.pages;
using TalreLia.WPF.utils;
using TalreLia.utils;
using Xamarin.Forms;
using Xamarin.Forms.Platform.WPF;

namespace TalreLia.WPF
{
    public partial class MainWindow : FormsApplicationPage
    {
        public MainWindow()
        {
            try
            {
                InitializeComponent();
                // Forms.Init has to run before LoadApplication builds the shared TalreLia.App.
                Forms.Init();
                LoadApplication(new TalreLia.App());
                PreviewKeyDown += WpfListenerHelper.OnKeyDown;
                Closing += WpfListenerHelper.OnAppClosing;
                // Only exceptions raised after this subscription reach LogGlobalException; earlier
                // failures go through the catch below.
                AppDomain.CurrentDomain.UnhandledException += LogGlobalException;
            }
            catch (Exception e)
            {
                LogException("open_problem", e);
            }
        }

        private static void LogGlobalException(object sender, UnhandledExceptionEventArgs e)
        {
            Logger.Log(e.ExceptionObject.ToString());
        }

        private static void LogException(string name, Exception e)
        {
            Logger.Log(e.ToString());
        }
    }
}
