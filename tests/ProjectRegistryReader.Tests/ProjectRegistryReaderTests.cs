/*
 * Checks ProjectRegistryReader against a three-project mirror held in a MemoryCache, and checks
 * the static axis helpers directly. The Project and App helpers build entries, Reader stores each
 * one under its per-project key and optionally the full list under the all-projects key, and each
 * test reads through a fresh reader. The assertions pin down the expected rules: slugs are trimmed
 * but compared case-sensitively, a blank status or "active" in any case counts as active, an
 * inactive parent makes its children invalid, and the Exists methods ignore status.
 */
using Microsoft.Extensions.Caching.Memory;
using PriroTec.IdentityService.ProjectRegistryReader.Cache;
using RedWood.Core.Caching;
using Xunit;

namespace PriroTec.IdentityService.ProjectRegistryReader.Tests;

public class ProjectRegistryReaderTests
{
	private static ProjectRegistryCache Project(string slug, string? status, string? taskPrefix, params ProjectRegistryAppCache[] apps)
		=> new() { Slug = slug, Status = status, TaskPrefix = taskPrefix, Apps = apps.ToList() };

	/// <summary>
	/// Module slugs come from position, so statuses ("active", "retired") become modules "m0" and
	/// "m1"; a null status stays null.
	/// </summary>
	private static ProjectRegistryAppCache App(string slug, string? status, string? kind, params string?[] moduleStatuses)
		=> new()
		{
			Slug = slug,
			Status = status,
			Kind = kind,
			Modules = moduleStatuses.Select((s, i) => new ProjectRegistryModuleCache { Slug = "m" + i, Status = s }).ToList(),
		};

	/// <summary>
	/// With withList false, only the per-project keys are set, which lets a test see how
	/// ListProjects behaves without the list key.
	/// </summary>
	private static ProjectRegistryReader Reader(bool withList = true)
	{
		// The data covers each status rule: "Active" and "ACTIVE" in mixed case, a null app
		// status, a blank project status, a disabled app, an archived project with an active app,
		// and the kind "Platform-Service" in mixed case.
		var projects = new List<ProjectRegistryCache>
		{
			Project("identity", "Active", "IDN",
				App("auth", null, "Platform-Service", "active", "retired"),
				App("admin", "disabled", "platform-service", "active")),
			Project("billing", "archived", "BIL", App("ledger", "active", "platform-service", "active")),
			Project("portal", " ", null, App("web", "ACTIVE", "frontend")),
		};
		var memoryCache = new MemoryCache(new MemoryCacheOptions());
		foreach (var project in projects)
		{
			memoryCache.Set(ProjectRegistryCacheKeys.Project(project.Slug), project);
		}
		if (withList)
		{
			memoryCache.Set(ProjectRegistryCacheKeys.AllProjects(), projects);
		}
		return new ProjectRegistryReader(new MemoryCacheProvider(memoryCache));
	}

	[Fact]
	public async Task ValidatesActiveProjectAppAndModule()
	{
		var reader = Reader();
		Assert.True(await reader.ValidateProject("identity"));
		Assert.True(await reader.ValidateProjectApp("identity", "auth"));
		Assert.True(await reader.ValidateProjectAppModule("identity", "auth", "m0"));
	}

	[Fact]
	public async Task ValidateRules()
	{
		var reader = Reader();
		// blank status or "active" in any case is active; slugs are trimmed
		Assert.True(await reader.ValidateProject(" portal "));
		Assert.True(await reader.ValidateProjectAppModule(" identity", "auth ", " m0 "));
		Assert.True(await reader.ValidateProjectApp("portal", " web "));
		// inactive entries, and inactive parents
		Assert.False(await reader.ValidateProject("billing"));
		// The ledger app is active itself, but its project is archived.
		Assert.False(await reader.ValidateProjectApp("billing", "ledger"));
		Assert.False(await reader.ValidateProjectApp("identity", "admin"));
		// The module is active, but its app admin is disabled.
		Assert.False(await reader.ValidateProjectAppModule("identity", "admin", "m0"));
		// m1 was built with status "retired".
		Assert.False(await reader.ValidateProjectAppModule("identity", "auth", "m1"));
		// blank or unknown slugs, compared ordinally
		Assert.False(await reader.ValidateProject(" "));
		// Only the case differs from the stored slug "identity".
		Assert.False(await reader.ValidateProject("Identity"));
		Assert.False(await reader.ValidateProjectApp("identity", ""));
		Assert.False(await reader.ValidateProjectApp("identity", "Auth"));
		Assert.False(await reader.ValidateProjectAppModule("identity", "auth", " "));
		Assert.False(await reader.ValidateProjectAppModule("identity", "auth", "m9"));
	}

	[Fact]
	public async Task ExistsWhateverTheStatus()
	{
		var reader = Reader();
		Assert.True(await reader.ExistsProject(" billing"));
		Assert.True(await reader.ExistsProjectApp("identity", "admin"));
		Assert.True(await reader.ExistsProjectAppModule("identity", "auth", "m1"));
		Assert.False(await reader.ExistsProject(""));
		Assert.False(await reader.ExistsProjectApp("unknown", "auth"));
		Assert.False(await reader.ExistsProjectAppModule("identity", "missing", "m0"));
		Assert.False(await reader.ExistsProjectAppModule("identity", "auth", ""));
	}

	[Fact]
	public async Task GetsOneProjectAndListsAll()
	{
		var reader = Reader();
		Assert.Equal("IDN", (await reader.GetProject(" identity "))?.TaskPrefix);
		Assert.Null(await reader.GetProject("unknown"));
		// The order follows the list stored under the all-projects key.
		Assert.Equal(new[] { "identity", "billing", "portal" }, (await reader.ListProjects()).Select(p => p.Slug));
		// The fresh reader has no list key in its cache.
		Assert.Empty(await Reader(withList: false).ListProjects());
	}

	[Fact]
	public async Task LooksAppsUpAcrossProjects()
	{
		var reader = Reader();
		Assert.True(await reader.AnyProjectHasActiveApp(" web"));
		// auth has a null status and the kind "Platform-Service", so both a missing status and a
		// differently cased kind are accepted.
		Assert.True(await reader.IsPlatformService("auth"));
		// inactive app, inactive project, other kind, blank slug
		Assert.False(await reader.AnyProjectHasActiveApp("admin"));
		Assert.False(await reader.AnyProjectHasActiveApp("ledger"));
		Assert.False(await reader.AnyProjectHasActiveApp(""));
		Assert.False(await reader.IsPlatformService("admin"));
		// ledger is a platform service with an active status, but its project is archived.
		Assert.False(await reader.IsPlatformService("ledger"));
		Assert.False(await reader.IsPlatformService("web"));
		Assert.False(await reader.IsPlatformService(" "));
	}

	[Fact]
	public async Task FindsProjectByTaskPrefix()
	{
		var reader = Reader();
		// The prefix is trimmed and matched against "IDN" ignoring case.
		Assert.Equal("identity", (await reader.GetProjectByTaskPrefix(" idn "))?.Slug);
		Assert.Null(await reader.GetProjectByTaskPrefix(" "));
		Assert.Null(await reader.GetProjectByTaskPrefix("XYZ"));
	}

	[Fact]
	public void ChecksAxisMatchKindsAndVerdicts()
	{
		Assert.True(PhaseAxisMatchKinds.IsValid("axis-match"));
		Assert.True(PhaseAxisMatchKinds.IsValid("stack-scope-mismatch"));
		Assert.False(PhaseAxisMatchKinds.IsValid("deny"));
		Assert.True(PhaseAxisVerdicts.IsValid("hint"));
		Assert.True(PhaseAxisVerdicts.IsValid("deny"));
		Assert.False(PhaseAxisVerdicts.IsValid("axis-match"));
	}

	[Fact]
	public void EvaluatesAxisExpressions()
	{
		// The tokens work as follows: "*" matches any value including empty, "-" matches only a
		// blank value, and "+" matches only a non-blank one. Any other expression is trimmed and
		// compared with the trimmed value, ignoring case.
		Assert.True(PhaseAxisMatchTokens.Matches("*", ""));
		Assert.True(PhaseAxisMatchTokens.Matches(" - ", " "));
		Assert.False(PhaseAxisMatchTokens.Matches("-", "web"));
		Assert.True(PhaseAxisMatchTokens.Matches("+", "web"));
		Assert.False(PhaseAxisMatchTokens.Matches("+", " "));
		Assert.True(PhaseAxisMatchTokens.Matches(" Web ", "web "));
		Assert.False(PhaseAxisMatchTokens.Matches("web", "api"));
		Assert.False(PhaseAxisMatchTokens.Matches("web", ""));
		// IsToken is true for the special symbols only, not for a literal like "web".
		Assert.True(PhaseAxisMatchTokens.IsToken("+"));
		Assert.False(PhaseAxisMatchTokens.IsToken("web"));
	}
}
