/*
 * Code-behind for AyarlarView that only loads its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace EczaneKasaTakip.Views;

public partial class AyarlarView : UserControl
{
    public AyarlarView()
    {
        InitializeComponent();
    }
}
