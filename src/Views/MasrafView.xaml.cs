/*
 * Code-behind for MasrafView that only loads the control's XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using EczaneKasaTakip.ViewModels;

namespace EczaneKasaTakip.Views;

public partial class MasrafView : UserControl
{
    public MasrafView()
    {
        InitializeComponent();
    }
}
