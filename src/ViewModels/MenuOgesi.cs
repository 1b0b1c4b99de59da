using MaterialDesignThemes.Wpf;

namespace EczaneKasaTakip.ViewModels;

/// <summary>
/// Ana ekranın sol menüsünde bir satıra karşılık gelen basit görünüm modeli.
/// </summary>
public class MenuOgesi
{
    public MenuOgesi(string etiket, PackIconKind ikon, Type gorunumModeliTuru)
    {
        Etiket = etiket;
        Ikon = ikon;
        // MainViewModel.MenuSec finds items by exact equality with this type.
        GorunumModeliTuru = gorunumModeliTuru;
    }

    /// <summary>Menüde gösterilen etiket.</summary>
    public string Etiket { get; }

    /// <summary>Material Design ikon adı.</summary>
    public PackIconKind Ikon { get; }

    /// <summary>Seçildiğinde gidilecek görünüm modeli türü.</summary>
    public Type GorunumModeliTuru { get; }
}
