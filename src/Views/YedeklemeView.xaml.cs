/*
 * Code-behind of the YedeklemeView user control, which only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace EczaneKasaTakip.Views;

public partial class YedeklemeView : UserControl
{
    public YedeklemeView()
    {
        InitializeComponent();
    }
}
