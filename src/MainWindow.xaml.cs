/*
 * Main window, shown last by App, which binds to its view model and starts it during construction.
 */
using System.Windows;
using EczaneKasaTakip.ViewModels;

namespace EczaneKasaTakip;

public partial class MainWindow : Window
{
    public MainWindow(MainViewModel gorunumModeli)
    {
        InitializeComponent();
        DataContext = gorunumModeli;
        gorunumModeli.Baslat();
    }
}
