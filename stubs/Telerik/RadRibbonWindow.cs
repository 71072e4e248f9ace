// Stand-in for Telerik's RadRibbonWindow (no registry serves Telerik's WPF controls): a plain WPF window.
using System.Windows;

namespace Telerik.Windows.Controls
{
    public class RadRibbonWindow : Window
    {
    }
}
