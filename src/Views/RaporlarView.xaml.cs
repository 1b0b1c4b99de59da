/*
 * Code-behind of the RaporlarView user control, which only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace EczaneKasaTakip.Views;

public partial class RaporlarView : UserControl
{
    public RaporlarView()
    {
        InitializeComponent();
    }
}
