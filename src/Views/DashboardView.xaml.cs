/*
 * Code-behind for DashboardView that only loads its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace EczaneKasaTakip.Views;

public partial class DashboardView : UserControl
{
    public DashboardView()
    {
        InitializeComponent();
    }
}
