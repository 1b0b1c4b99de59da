/*
 * Turns enum values into display text from their [Description] attribute, falling back to the
 * value's name, and declares a message-only exception type.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace EczaneKasaTakip.Common;

public static class EnumYardimcisi
{
    /// <summary>Enum değerinin [Description] metnini, yoksa adını döndürür.</summary>
    public static string Aciklama(this Enum deger)
    {
        // Null for undefined or combined flag values.
        FieldInfo? alan = deger.GetType().GetField(deger.ToString());
        if (alan is null)
            return deger.ToString();
        return alan.GetCustomAttribute<DescriptionAttribute>()?.Description ?? deger.ToString();
    }
}

public class IsKuraliHatasi : Exception
{
    public IsKuraliHatasi(string mesaj) : base(mesaj)
    {
    }
}
