// Stand-in for RedWood.Core: a memory-backed ICacheProvider that hands on to IMemoryCache.
using Microsoft.Extensions.Caching.Memory;
using RedWood.Core.Abstractions.Caching;

namespace RedWood.Core.Caching;

public sealed class MemoryCacheProvider : ICacheProvider
{
	private readonly IMemoryCache memoryCache;

	public MemoryCacheProvider(IMemoryCache memoryCache)
	{
		this.memoryCache = memoryCache;
	}

	public Task<T?> GetAsync<T>(string key) => Task.FromResult(memoryCache.Get<T>(key));
}
