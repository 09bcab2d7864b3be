// Stand-in for RedWood.Core: the cache abstraction that the library reads its mirror through.
namespace RedWood.Core.Abstractions.Caching;

public interface ICacheProvider
{
	/// <summary>The value stored under the key, or null where the key holds nothing.</summary>
	Task<T?> GetAsync<T>(string key);
}
