/*
 * Repository contracts: a generic set of async CRUD operations and predicate queries, plus lookups
 * by day, by date range and for recent records, for expenses and reconciliations.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using EczaneKasaTakip.Models;

namespace EczaneKasaTakip.Repositories;

public interface IRepository<T> where T : class
{
    Task<T> GetirAsync(int id);
    Task<IReadOnlyList<T>> TumunuGetirAsync();
    /// <summary>
    /// Takes an expression tree rather than a delegate, so an implementation can pass the condition
    /// on to a query provider.
    /// </summary>
    Task<IReadOnlyList<T>> BulAsync(Expression<Func<T, bool>> kosul);
    Task<T> EkleAsync(T varlik);
    Task GuncelleAsync(T varlik);
    Task SilAsync(T varlik);
}

public interface IMasrafRepository : IRepository<Masraf>
{
    Task<IReadOnlyList<Masraf>> GunGetirAsync(DateTime gun);
    Task<IReadOnlyList<Masraf>> AralikGetirAsync(DateTime baslangic, DateTime bitis);
    /// <summary>
    /// Returns a single decimal sum for the day instead of the records themselves.
    /// </summary>
    Task<decimal> GunlukToplamAsync(DateTime gun);
}

public interface IMutabakatRepository : IRepository<GunSonuMutabakat>
{
    Task<GunSonuMutabakat> GunGetirAsync(DateTime gun);
    Task<GunSonuMutabakat> OncekiKayitGetirAsync(DateTime gun);
    Task<IReadOnlyList<GunSonuMutabakat>> AralikGetirAsync(DateTime baslangic, DateTime bitis);
    Task<IReadOnlyList<GunSonuMutabakat>> SonKayitlarAsync(int adet);
}
