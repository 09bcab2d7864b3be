/*
 * Builds the mirror's cache keys under one shared prefix: Project("billing") gives
 * "project-registry:project:billing" and AllProjects() gives "project-registry:projects".
 */
namespace PriroTec.IdentityService.ProjectRegistryReader.Cache;

/// <summary>Cache keys of the project-registry mirror.</summary>
public static class ProjectRegistryCacheKeys
{
	private const string Prefix = "project-registry:";

	public static string Project(string projectSlug) => Prefix + "project:" + projectSlug;

	public static string AllProjects() => Prefix + "projects";
}
