/*
 * Declares a contract with one parameterless asynchronous method that implementers must provide.
 */
using System.Threading.Tasks;

namespace EczaneKasaTakip.ViewModels;

public interface IYuklenebilir
{
    Task YukleAsync();
}
