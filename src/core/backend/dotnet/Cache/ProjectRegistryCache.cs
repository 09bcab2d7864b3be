namespace PriroTec.IdentityService.ProjectRegistryReader.Cache;

/// <summary>Cached mirror entry of one project in the project registry.</summary>
public sealed class ProjectRegistryCache
{
	public string Slug { get; set; } = string.Empty;
	/// <summary>
	/// A null or blank status, or "active" in any case, counts as active. Any other value fails
	/// validation of the entry and of everything under it.
	/// </summary>
	public string? Status { get; set; }
	public string? TaskPrefix { get; set; }
	public List<ProjectRegistryAppCache> Apps { get; set; } = new();
}

/// <summary>Cached mirror entry of one app of a project.</summary>
public sealed class ProjectRegistryAppCache
{
	public string Slug { get; set; } = string.Empty;
	public string? Status { get; set; }
	public string? Kind { get; set; }
	public List<ProjectRegistryModuleCache> Modules { get; set; } = new();
}

/// <summary>Cached mirror entry of one module of an app.</summary>
public sealed class ProjectRegistryModuleCache
{
	public string Slug { get; set; } = string.Empty;
	public string? Status { get; set; }
}
