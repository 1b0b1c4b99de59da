/*
 * Resolves a view model from the DI container, publishes it as AktifGorunumModeli with change
 * notification, and starts its load when it implements IYuklenebilir.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using EczaneKasaTakip.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace EczaneKasaTakip.Services;

public partial class NavigasyonServisi : ObservableObject, INavigasyonServisi
{
    private readonly IServiceProvider _saglayici;

    [ObservableProperty]
    private object? _aktifGorunumModeli;

    public NavigasyonServisi(IServiceProvider saglayici)
    {
        _saglayici = saglayici;
    }

    public void Git<TGorunumModeli>() where TGorunumModeli : class
        => Git(typeof(TGorunumModeli));

    public void Git(Type gorunumModeliTuru)
    {
        var gorunumModeli = _saglayici.GetRequiredService(gorunumModeliTuru);
        AktifGorunumModeli = gorunumModeli;

        // Yükleme beklenmeden başlatılır; gezinme engellenmez.
        if (gorunumModeli is IYuklenebilir yuklenebilir)
        {
            // The task is discarded, so an exception from YukleAsync does not reach Git's caller.
            _ = yuklenebilir.YukleAsync();
        }
    }
}
