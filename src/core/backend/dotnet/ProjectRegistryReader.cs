/*
 * Answers yes/no and lookup questions about projects, their apps and their modules by reading a
 * cache provider. It never writes to the cache. Single projects are read under a per-slug key, and
 * the full list under one all-projects key. Validate methods require every level on the path to be
 * active, and a blank status counts as active. Exists methods only require the entries to be
 * present. Slugs are trimmed and compared ordinally, and apps and modules are found inside the
 * cached project's lists.
 */
using PriroTec.IdentityService.ProjectRegistryReader.Cache;
using RedWood.Core.Abstractions.Caching;
using RedWood.Core.DependencyInjection;

namespace PriroTec.IdentityService.ProjectRegistryReader;

/// <summary>
/// Validates project/app/module slugs from the cached project-registry mirror.
/// </summary>
[ScopedDependency]
public sealed class ProjectRegistryReader
{
	/// <summary>
	/// Sole data source for every method; entries are read as cached, with no fallback when a key
	/// is missing.
	/// </summary>
	private readonly ICacheProvider cacheProvider;

	public ProjectRegistryReader(ICacheProvider cacheProvider)
	{
		this.cacheProvider = cacheProvider;
	}

	public async Task<bool> ValidateProject(string projectSlug, CancellationToken cancellationToken = default)
	{
		if (string.IsNullOrWhiteSpace(projectSlug))
		{
			return false;
		}

		// The slug is trimmed before building the key; a missing entry gives false, the same
		// result as an inactive project.
		var project = await cacheProvider.GetAsync<ProjectRegistryCache>(ProjectRegistryCacheKeys.Project(projectSlug.Trim()));
		return project is not null && IsActiveStatus(project.Status);
	}

	public async Task<bool> ValidateProjectApp(string projectSlug, string appSlug, CancellationToken cancellationToken = default)
	{
		var project = await TryGetProjectAsync(projectSlug);
		if (project is null || !IsActiveStatus(project.Status))
		{
			return false;
		}

		if (string.IsNullOrWhiteSpace(appSlug))
		{
			return false;
		}

		var normalizedApp = appSlug.Trim();
		// Only the first app with this slug is checked: if a project lists it twice, first
		// inactive and then active, the result is false.
		var app = project.Apps.FirstOrDefault(a =>
			string.Equals(a.Slug, normalizedApp, StringComparison.Ordinal));

		return app is not null && IsActiveStatus(app.Status);
	}

	public async Task<bool> ValidateProjectAppModule(
		string projectSlug,
		string appSlug,
		string moduleSlug,
		CancellationToken cancellationToken = default)
	{
		var project = await TryGetProjectAsync(projectSlug);
		if (project is null || !IsActiveStatus(project.Status))
		{
			return false;
		}

		// Blank app or module slugs give false even when the project itself is valid.
		if (string.IsNullOrWhiteSpace(appSlug) || string.IsNullOrWhiteSpace(moduleSlug))
		{
			return false;
		}

		var normalizedApp = appSlug.Trim();
		var normalizedModule = moduleSlug.Trim();

		var app = project.Apps.FirstOrDefault(a =>
			string.Equals(a.Slug, normalizedApp, StringComparison.Ordinal));
		// An inactive app makes every module under it invalid, whatever the module's own status.
		if (app is null || !IsActiveStatus(app.Status))
		{
			return false;
		}

		var module = app.Modules.FirstOrDefault(m =>
			string.Equals(m.Slug, normalizedModule, StringComparison.Ordinal));

		return module is not null && IsActiveStatus(module.Status);
	}

	public async Task<bool> ExistsProject(string projectSlug, CancellationToken cancellationToken = default)
	{
		if (string.IsNullOrWhiteSpace(projectSlug))
		{
			return false;
		}

		// Status is ignored here, so a project with status "archived" gives true here but false
		// from ValidateProject.
		return await cacheProvider.GetAsync<ProjectRegistryCache>(ProjectRegistryCacheKeys.Project(projectSlug.Trim())) is not null;
	}

	public async Task<bool> ExistsProjectApp(string projectSlug, string appSlug, CancellationToken cancellationToken = default)
	{
		var project = await TryGetProjectAsync(projectSlug);
		if (project is null)
		{
			return false;
		}

		if (string.IsNullOrWhiteSpace(appSlug))
		{
			return false;
		}

		var normalizedApp = appSlug.Trim();
		// Any matches across duplicates, unlike the Validate path, which inspects only the first
		// app with a given slug.
		return project.Apps.Any(a =>
			string.Equals(a.Slug, normalizedApp, StringComparison.Ordinal));
	}

	public async Task<bool> ExistsProjectAppModule(
		string projectSlug,
		string appSlug,
		string moduleSlug,
		CancellationToken cancellationToken = default)
	{
		var project = await TryGetProjectAsync(projectSlug);
		if (project is null)
		{
			return false;
		}

		if (string.IsNullOrWhiteSpace(appSlug) || string.IsNullOrWhiteSpace(moduleSlug))
		{
			return false;
		}

		var normalizedApp = appSlug.Trim();
		var normalizedModule = moduleSlug.Trim();

		var app = project.Apps.FirstOrDefault(a =>
			string.Equals(a.Slug, normalizedApp, StringComparison.Ordinal));
		if (app is null)
		{
			return false;
		}

		return app.Modules.Any(m =>
			string.Equals(m.Slug, normalizedModule, StringComparison.Ordinal));
	}

	/// <summary>
	/// Null or whitespace counts as active; otherwise only "active" passes, case-insensitively but
	/// untrimmed. For example, "Active" gives true and " active" gives false.
	/// </summary>
	private static bool IsActiveStatus(string? status)
	{
		if (string.IsNullOrWhiteSpace(status))
		{
			return true;
		}

		return string.Equals(status, "active", StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>
	/// Returns the raw cached entry with no status check, so callers must apply activity rules
	/// themselves.
	/// </summary>
	public Task<ProjectRegistryCache?> GetProject(
		string projectSlug,
		CancellationToken cancellationToken = default)
		=> TryGetProjectAsync(projectSlug);

	/// <summary>All cached projects.</summary>
	public async Task<IReadOnlyList<ProjectRegistryCache>> ListProjects(CancellationToken cancellationToken = default)
	{
		// A missing all-projects entry becomes an empty list, so every scan method then returns
		// false or null.
		var projects = await cacheProvider.GetAsync<List<ProjectRegistryCache>>(ProjectRegistryCacheKeys.AllProjects());
		return projects ?? new List<ProjectRegistryCache>();
	}

	public async Task<bool> AnyProjectHasActiveApp(string appSlug, CancellationToken cancellationToken = default)
	{
		if (string.IsNullOrWhiteSpace(appSlug))
		{
			return false;
		}

		var normalizedApp = appSlug.Trim();

		// Projects are scanned in cached list order, and the scan stops at the first active
		// project holding an active app with this slug.
		foreach (var project in await ListProjects(cancellationToken))
		{
			if (!IsActiveStatus(project.Status))
			{
				continue;
			}

			var app = project.Apps.FirstOrDefault(a =>
				string.Equals(a.Slug, normalizedApp, StringComparison.Ordinal));
			if (app is not null && IsActiveStatus(app.Status))
			{
				return true;
			}
		}

		return false;
	}

	public async Task<bool> IsPlatformService(string serviceSlug, CancellationToken cancellationToken = default)
	{
		if (string.IsNullOrWhiteSpace(serviceSlug))
		{
			return false;
		}

		var slug = serviceSlug.Trim();
		foreach (var project in await ListProjects(cancellationToken))
		{
			if (!IsActiveStatus(project.Status))
			{
				continue;
			}

			// The kind check is case-insensitive, while the slug match stays ordinal; only the
			// first app with this slug in each project is considered.
			var app = project.Apps.FirstOrDefault(a =>
				string.Equals(a.Slug, slug, StringComparison.Ordinal));
			if (app is not null
				&& IsActiveStatus(app.Status)
				&& string.Equals(app.Kind, "platform-service", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
		}

		return false;
	}

	public async Task<ProjectRegistryCache?> GetProjectByTaskPrefix(string taskPrefix, CancellationToken cancellationToken = default)
	{
		if (string.IsNullOrWhiteSpace(taskPrefix))
		{
			return null;
		}

		var prefix = taskPrefix.Trim();
		// Unlike slugs, prefixes match case-insensitively. The first project in list order wins,
		// and its status is not checked.
		return (await ListProjects(cancellationToken)).FirstOrDefault(p =>
			!string.IsNullOrWhiteSpace(p.TaskPrefix)
			&& string.Equals(p.TaskPrefix, prefix, StringComparison.OrdinalIgnoreCase));
	}

	/// <summary>
	/// A blank slug short-circuits to a completed null task without touching the cache, so callers
	/// treat it like a missing project.
	/// </summary>
	private Task<ProjectRegistryCache?> TryGetProjectAsync(string projectSlug)
	{
		if (string.IsNullOrWhiteSpace(projectSlug))
		{
			return Task.FromResult<ProjectRegistryCache?>(null);
		}

		return cacheProvider.GetAsync<ProjectRegistryCache>(ProjectRegistryCacheKeys.Project(projectSlug.Trim()));
	}
}
