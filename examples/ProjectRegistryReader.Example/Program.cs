/*
 * Fills a MemoryCache with a two-project registry mirror, storing each project under its own key
 * and the full list under the all-projects key. It then wraps the cache in MemoryCacheProvider for
 * ProjectRegistryReader and prints the result of each reader query and each axis-helper check. All
 * entries are set before the reader is built.
 */
using Microsoft.Extensions.Caching.Memory;
using PriroTec.IdentityService.ProjectRegistryReader;
using PriroTec.IdentityService.ProjectRegistryReader.Cache;
using RedWood.Core.Caching;

// The caller's part: fill the cache mirror of the project registry.
var projects = new List<ProjectRegistryCache>
{
	new()
	{
		// The nested statuses give the queries below something to reject: the console app is
		// disabled and the sso module is retired, while the project itself is active.
		Slug = "identity", Status = "active", TaskPrefix = "IDN",
		Apps =
		{
			new() { Slug = "auth", Kind = "platform-service", Modules = { new() { Slug = "login" }, new() { Slug = "sso", Status = "retired" } } },
			new() { Slug = "console", Status = "disabled", Kind = "frontend" },
		},
	},
	new() { Slug = "billing", Status = "archived", TaskPrefix = "BIL", Apps = { new() { Slug = "invoices" } } },
};
var memoryCache = new MemoryCache(new MemoryCacheOptions());
foreach (var project in projects)
{
	// Project("identity") gives the key "project-registry:project:identity", so there is one entry
	// per slug.
	memoryCache.Set(ProjectRegistryCacheKeys.Project(project.Slug), project);
}
// The whole list goes under a separate key. The tests expect ListProjects to come back empty when
// this key is missing.
memoryCache.Set(ProjectRegistryCacheKeys.AllProjects(), projects);

var reader = new ProjectRegistryReader(new MemoryCacheProvider(memoryCache));

Print("ValidateProject(identity)", await reader.ValidateProject("identity"));
Print("ValidateProject(billing)", await reader.ValidateProject("billing"));
Print("ValidateProject(blank)", await reader.ValidateProject(" "));
Print("ValidateProjectApp(identity, console)", await reader.ValidateProjectApp("identity", "console"));
Print("ValidateProjectAppModule(identity, auth, sso)", await reader.ValidateProjectAppModule("identity", "auth", "sso"));
Print("ExistsProject(billing)", await reader.ExistsProject("billing"));
Print("ExistsProjectApp(identity, console)", await reader.ExistsProjectApp("identity", "console"));
Print("ExistsProjectAppModule(identity, auth, sso)", await reader.ExistsProjectAppModule("identity", "auth", "sso"));
Print("GetProject(identity).TaskPrefix", (await reader.GetProject("identity"))?.TaskPrefix);
Print("ListProjects", string.Join(", ", (await reader.ListProjects()).Select(p => p.Slug)));
Print("AnyProjectHasActiveApp(invoices)", await reader.AnyProjectHasActiveApp("invoices"));
Print("IsPlatformService(auth)", await reader.IsPlatformService("auth"));
// Passes lower-case "idn" while the stored prefix is "IDN"; the tests expect a trimmed,
// case-insensitive match here.
Print("GetProjectByTaskPrefix(idn)", (await reader.GetProjectByTaskPrefix("idn"))?.Slug);
Print("PhaseAxisMatchKinds.IsValid(axis-match)", PhaseAxisMatchKinds.IsValid("axis-match"));
Print("PhaseAxisVerdicts.IsValid(allow)", PhaseAxisVerdicts.IsValid("allow"));
Print("PhaseAxisMatchTokens.Matches(+, web)", PhaseAxisMatchTokens.Matches("+", "web"));
Print("PhaseAxisMatchTokens.Matches(Web, web)", PhaseAxisMatchTokens.Matches("Web", "web"));
Print("PhaseAxisMatchTokens.IsToken(-)", PhaseAxisMatchTokens.IsToken("-"));

// A null result, such as the TaskPrefix of a missing project, prints as nothing after the colon.
static void Print(string call, object? result) => Console.WriteLine($"{call}: {result}");
