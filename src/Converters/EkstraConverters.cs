/*
 * Value converters for WPF bindings that turn booleans into visibility or labels, a reconciliation
 * status into a colour brush, and enums into their description text. Every converter except
 * TersBoolConverter is one-way: ConvertBack returns Binding.DoNothing, so a two-way binding never
 * writes back to its source.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using EczaneKasaTakip.Common;
using EczaneKasaTakip.Models;

namespace EczaneKasaTakip.Converters;

/// <summary>True → Visible, aksi halde Collapsed; parametre "Ters" ise tersine çevirir.</summary>
public class BoolGorunurlukConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Only a boxed true counts. Null and non-bool values are treated as false, so they
        // collapse unless the result is inverted.
        bool gorunur = value is true;
        // The "Ters" parameter is compared case-insensitively, and any other parameter is ignored.
        if (parameter is string p && p.Equals("Ters", StringComparison.OrdinalIgnoreCase))
            gorunur = !gorunur;
        return gorunur ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        Binding.DoNothing;
}

/// <summary>Mutabakat durumuna göre fırça üretir.</summary>
public class DurumFircaConverter : IValueConverter
{
    /// <summary>
    /// Shared static brushes, so one instance is reused by every binding.
    /// </summary>
    public static readonly SolidColorBrush Yesil = new(Color.FromRgb(46, 125, 50));
    public static readonly SolidColorBrush KoyuKirmizi = new(Color.FromRgb(176, 0, 32));
    public static readonly SolidColorBrush Sari = new(Color.FromRgb(249, 168, 37));

    /// <summary>
    /// Denk, any other status and non-status values all fall through to green. Only Eksik and Fazla
    /// get their own colours.
    /// </summary>
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is MutabakatDurumu d
            ? d switch
            {
                MutabakatDurumu.Eksik => KoyuKirmizi,
                MutabakatDurumu.Fazla => Sari,
                _ => Yesil
            }
            : Yesil;

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        Binding.DoNothing;
}

/// <summary>True → "Nöbet", False → "—".</summary>
public class NobetConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is true ? "Nöbet" : "—";

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        Binding.DoNothing;
}

/// <summary>Bool değeri tersine çevirir (iki yönde de).</summary>
public class TersBoolConverter : IValueConverter
{
    /// <summary>
    /// Null and non-bool values become true in both directions, because only a boxed true is
    /// inverted to false.
    /// </summary>
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is not true;

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is not true;
}

/// <summary>Herhangi bir enum'u [Description] değeriyle gösterir.</summary>
public class EnumAciklamaConverter : IValueConverter
{
    /// <summary>
    /// Non-enum values use ToString, and null yields an empty string.
    /// </summary>
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is Enum e ? e.Aciklama() : value?.ToString() ?? string.Empty;

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        Binding.DoNothing;
}
