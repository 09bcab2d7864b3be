// Stand-in for RedWood.Core: marks a class for scoped registration.
namespace RedWood.Core.DependencyInjection;

[AttributeUsage(AttributeTargets.Class)]
public sealed class ScopedDependencyAttribute : Attribute
{
}
