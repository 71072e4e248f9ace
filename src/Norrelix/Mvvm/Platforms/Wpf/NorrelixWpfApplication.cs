/*
 * Prepares a WPF application. The three-argument LoadApplication stores error-mail recipients,
 * hooks unhandled dispatcher exceptions and application exit, then calls the parameterless
 * overload, which wires Ioc shutdown and builds the static Version text. An unhandled UI exception
 * is shown in a modal error window, and the user settings are saved on exit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Deployment.Application;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using TALVEVO.TourManagerV3.Annotations;
using Norrelix.Mvvm.ViewModel;
using Norrelix.Wpf.Controls;
using TALVEVO.TourManagerV3.Properties;

namespace Norrelix.Mvvm.Platforms.Wpf
{
    public class NorrelixWpfApplication : INotifyPropertyChanged
    {
        private string _errorMailAddress;
        private List<string> _additionalEmailReceivers;
        public static string Version { get; private set; }

        protected internal virtual void LoadApplication()
        {
            InitializeNorrelixMvvm.Initialize(Ioc.Instance);

            Version = "Version ";

            // CurrentDeployment throws unless the program was installed through ClickOnce, so the
            // deployment version is read only for a network-deployed program; any other start (a
            // debugging session, the built exe) shows the DEV marker instead.
            if (!ApplicationDeployment.IsNetworkDeployed)
                Version += "DEV";
            else
            {
                Version v = ApplicationDeployment.CurrentDeployment.CurrentVersion;
                Version += $"{v.Major}.{v.Minor}.{v.Build}.{v.Revision}";
            }
        }

        protected internal virtual void LoadApplication(Application baseApplication, string errorMailAddress, List<string> additionalEmailReceivers = null)
        {
            // Kept for the exception handler, which passes them to the error window;
            // additionalEmailReceivers may stay null.
            _errorMailAddress = errorMailAddress;
            _additionalEmailReceivers = additionalEmailReceivers;

            baseApplication.DispatcherUnhandledException += OnDispatcherUnhandledException;

            baseApplication.Exit += BaseApplicationOnExit;

            // The parameterless overload is virtual, so a subclass override runs here.
            LoadApplication();
        }

        private static void BaseApplicationOnExit(object sender, ExitEventArgs exitEventArgs)
        {
            // Runs on every application exit and persists the user settings.
            Settings.Default.Save();
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs dispatcherUnhandledExceptionEventArgs)
        {
            // With a debugger attached, execution stops here first, then continues to the error
            // window.
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }

            // Marking the exception handled keeps the dispatcher from ending the application.
            dispatcherUnhandledExceptionEventArgs.Handled = true;

            ExeptionHandlerWindow exeptionHandlerWindow = new ExeptionHandlerWindow(dispatcherUnhandledExceptionEventArgs.Exception, _errorMailAddress, _additionalEmailReceivers);

            // ShowDialog blocks until the user closes the error window.
            exeptionHandlerWindow.ShowDialog();
        }


        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
