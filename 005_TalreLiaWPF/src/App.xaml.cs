using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Windows;

namespace TalreLia.WPF
{
    public class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            StartupUri = new Uri("MainWindow.xaml", UriKind.Relative);
        }

        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [STAThread]
        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public static void Main()
        {
            var splash = new SplashScreen("images/splash_screen.png");
            splash.Show(true, topMost:true);
            App app = new App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
