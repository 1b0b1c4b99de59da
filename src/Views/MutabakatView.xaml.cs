/*
 * Code-behind for MutabakatView that only loads the control's XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using EczaneKasaTakip.ViewModels;

namespace EczaneKasaTakip.Views;

public partial class MutabakatView : UserControl
{
    public MutabakatView()
    {
        InitializeComponent();
    }
}
