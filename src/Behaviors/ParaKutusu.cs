using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EczaneKasaTakip.Behaviors;

/// <summary>
/// Para giriş kutusu: TextBox'lara uygulanan para davranışı.
///
///  • Her zaman TÜRK KÜLTÜRÜNÜ kullanır (virgül ondalık ayraç, nokta binlik ayraç).
///    Olası değer: "82" veya "82,50".
///  • Akıllı hizalama: kuruş yokken çıplak tamsayı kalır (tam sayı olan
///    ödemelere sıfır eklenmez); kuruş en fazla iki hane olur.
///  • Boşluk tuşu tüketilir.
/// </summary>
public static class ParaKutusu
{
    private static readonly CultureInfo Kultur = new("tr-TR");

    public static readonly DependencyProperty AktifProperty =
        DependencyProperty.RegisterAttached("Aktif", typeof(bool), typeof(ParaKutusu),
            new PropertyMetadata(false, AktifDegisti));

    public static bool GetAktif(DependencyObject o) => (bool)o.GetValue(AktifProperty);
    public static void SetAktif(DependencyObject o, bool v) => o.SetValue(AktifProperty, v);

    /// <summary>Varsayılan olarak çift yönlü bağlanan para değeri.</summary>
    public static readonly DependencyProperty TutarProperty =
        DependencyProperty.RegisterAttached("Tutar", typeof(decimal), typeof(ParaKutusu),
            new FrameworkPropertyMetadata(0m,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                TutarDegisti));

    public static decimal GetTutar(DependencyObject o) => (decimal)o.GetValue(TutarProperty);
    public static void SetTutar(DependencyObject o, decimal v) => o.SetValue(TutarProperty, v);

    private static void AktifDegisti(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not TextBox tb)
            return;
        if ((bool)e.NewValue)
        {
            tb.PreviewKeyDown += OnPreviewKeyDown;
            tb.TextChanged += OnTextChanged;
            tb.GotFocus += OnGotFocus;
            // On activation the box immediately shows the bound amount, before any typing.
            tb.Text = DisDegerMetni(GetTutar(tb));
        }
        else
        {
            // Handlers are detached on deactivation so that reactivating does not attach them
            // twice.
            tb.PreviewKeyDown -= OnPreviewKeyDown;
            tb.TextChanged -= OnTextChanged;
            tb.GotFocus -= OnGotFocus;
        }
    }

    private static void TutarDegisti(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not TextBox tb || !GetAktif(tb))
            return;
        // The box is rewriting its own text, so this change came from OnTextChanged and must not
        // overwrite the text again.
        if ((bool)tb.GetValue(IsleniyorProperty))
            return;
        (decimal beklenen, string _) = Hesapla(tb.Text);
        // Text is rewritten only when it parses to a different amount. An amount pushed back from
        // typing therefore leaves partial input such as "82," untouched.
        if (beklenen != decimal.Round((decimal)e.NewValue, 2))
        {
            // The flag makes the TextChanged raised by this assignment return early.
            tb.SetValue(IsleniyorProperty, true);
            tb.Text = DisDegerMetni((decimal)e.NewValue);
            tb.CaretIndex = tb.Text.Length;
            tb.SetValue(IsleniyorProperty, false);
        }
    }

    private static void OnGotFocus(object sender, RoutedEventArgs e)
    {
        if (sender is TextBox tb)
            tb.CaretIndex = tb.Text.Length;
    }

    private static void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Boşluk tutara girmez.
        if (e.Key == Key.Space)
            e.Handled = true;
    }

    private static void OnTextChanged(object sender, TextChangedEventArgs e)
    {
        TextBox tb = (TextBox)sender;
        if ((bool)tb.GetValue(IsleniyorProperty))
            return;
        (decimal tutar, string dogru) = Hesapla(tb.Text);
        // The flag is set before writing Text so the nested TextChanged skips reprocessing. The
        // caret keeps its distance from the end, because the canonical text can change length in
        // front of it.
        int sondan = tb.Text.Length - tb.CaretIndex;
        tb.SetValue(IsleniyorProperty, true);
        if (tb.Text != dogru)
            tb.Text = dogru;
        tb.CaretIndex = Math.Max(0, tb.Text.Length - sondan);
        tb.SetValue(IsleniyorProperty, false);
        // This runs after the flag is cleared, so TutarDegisti fires, finds matching text and
        // leaves it alone.
        SetTutar(tb, tutar);            // bağlıya haber ver
    }

    /// <summary>Metni ayrıştırır: rakamlar ve ilk virgül dışındaki her şey atılır.</summary>
    private static (decimal tutar, string kanonik) Hesapla(string ham)
    {
        // Empty input means amount 0 with an empty box. DisDegerMetni, by contrast, shows a 0
        // amount as "0".
        if (string.IsNullOrEmpty(ham))
            return (0m, string.Empty);

        // Önce temizle: yalnız rakam + ilk virgül kalsın.
        StringBuilder sade = new();
        bool virgulAlindi = false;
        foreach (char ch in ham)
        {
            if (char.IsDigit(ch))
                sade.Append(ch);
            else if (ch == ',' && !virgulAlindi)
            {
                sade.Append(',');
                virgulAlindi = true;
            }
        }
        string temiz = sade.ToString();

        // Tamsayı + kuruş (kuruş ≤ 2 hane; gerisi kesilir, yuvarlanmaz).
        int virgulIdx = temiz.IndexOf(',');
        // Example: "1.234,567" becomes "1234,567", kuruş is cut to "56", the amount is 1234.56 and
        // the text is "1.234,56".
        string kurus = string.Empty;
        string tam;
        if (virgulIdx >= 0)
        {
            tam = temiz[..virgulIdx];
            kurus = temiz[(virgulIdx + 1)..];
            if (kurus.Length > 2)
                kurus = kurus[..2];
        }
        else
        {
            tam = temiz;
        }

        // Leading zeros are dropped, so "007" becomes "7". An input of only zeros leaves tam
        // empty, giving amount 0.
        tam = tam.TrimStart('0');
        // 15 integer digits plus 2 kuruş digits fit decimal(18,2), and 15 digits always fit in a
        // long.
        if (tam.Length > 15)             // en fazla 15 hane
            tam = tam[..15];
        long tamSayi = tam.Length == 0 ? 0 : long.Parse(tam, CultureInfo.InvariantCulture);
        decimal tutar = tamSayi;
        if (kurus.Length > 0)
            tutar += long.Parse(kurus, CultureInfo.InvariantCulture) / (decimal)Math.Pow(10, kurus.Length);

        string gosterim = tamSayi.ToString("#,##0", Kultur);
        // A comma typed with no integer part gets a leading zero: ",5" becomes "0,5" and ","
        // becomes "0,".
        string dogru = virgulIdx >= 0
            ? (tam.Length == 0 ? "0" : gosterim) + "," + kurus
            : (tam.Length == 0 ? string.Empty : gosterim);

        return (tutar, dogru);
    }

    /// <summary>Hazır değer gösterilirken (örn. çift yönlü başlatma)</summary>
    private static string DisDegerMetni(decimal deger)
    {
        if (deger == 0m)
            return "0";
        // Whole amounts show no kuruş, so 1234 gives "1.234". Others show up to two digits, so
        // 1234.5 gives "1.234,5".
        return deger == decimal.Truncate(deger)
            ? deger.ToString("#,##0", Kultur)
            : deger.ToString("#,##0.##", Kultur);
    }

    /// <summary>
    /// The guard flag lives on each TextBox, so boxes never block one another.
    /// </summary>
    private static readonly DependencyProperty IsleniyorProperty =
        DependencyProperty.RegisterAttached("Isleniyor", typeof(bool), typeof(ParaKutusu),
            new PropertyMetadata(false));
}
