/*
 * Creates the tour manager application object when the WPF app is built, registers it in the
 * container and loads it, saves user settings on exit, and starts it once WPF startup begins.
 */
using System.Collections.Generic;
using System.Windows;
using TALVEVO.TourManagerV3.Properties;
using Norrelix.Mvvm.ViewModel;

namespace TALVEVO.TourManagerV3
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        public const string VideoCache = @"c:\tmp\";
        private readonly TourManagerApplication _application;

        public static int CurrentLevelId { get; set; }

        public App()
        {
            _application = new TourManagerApplication();
            // Registered before LoadApplication runs, so the container already holds this instance
            // while loading.
            Ioc.Instance.RegisterInstance(_application);
            _application.LoadApplication(this, "suite-errors@mail.example", new List<string>{"framework-team@mail.example"});

            Exit += (sender, args) => {
              Settings.Default.Save();
            };
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            _application.Start();          
        }
    }
}
