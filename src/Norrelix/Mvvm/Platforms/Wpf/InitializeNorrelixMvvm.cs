/*
 * Sets Ioc.CloseApplication so that invoking it shuts down the current WPF Application.
 */
using System.Windows;
using Norrelix.Mvvm.ViewModel;

namespace Norrelix.Mvvm.Platforms.Wpf
{
    public static class InitializeNorrelixMvvm
    {
        public static void Initialize(Ioc iocInstance)
        {
            Ioc.CloseApplication = () => Application.Current.Shutdown();
        }
    }
}
