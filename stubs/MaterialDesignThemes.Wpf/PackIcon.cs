// Stand-in for MaterialDesignThemes.Wpf (not served by any registry here): only the icon kinds and the
// icon control that the program names. The icon art is not available, so the icon's square stays blank.
using System.Windows;
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf;

/// <summary>Sol menüde kullanılan ikon adları.</summary>
public enum PackIconKind
{
    ViewDashboard,
    Calculator,
    Wallet,
    ChartBar,
    DatabaseExport,
    Cog
}

/// <summary>
/// Bir ikon yerini tutan boş kare. Kind yalnızca saklanır; çizilecek ikon resmi yoktur.
/// </summary>
public class PackIcon : Control
{
    public static readonly DependencyProperty KindProperty =
        DependencyProperty.Register(nameof(Kind), typeof(PackIconKind), typeof(PackIcon),
            new PropertyMetadata(default(PackIconKind)));

    public PackIcon()
    {
        Width = 16;
        Height = 16;
    }

    public PackIconKind Kind
    {
        get => (PackIconKind)GetValue(KindProperty);
        set => SetValue(KindProperty, value);
    }
}
