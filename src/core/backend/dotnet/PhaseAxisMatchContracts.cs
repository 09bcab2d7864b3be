namespace PriroTec.IdentityService.ProjectRegistryReader;

/// <summary>Canonical phase axis-match kinds.</summary>
public static class PhaseAxisMatchKinds
{
	public const string AxisMatch = "axis-match";
	public const string StackScopeMismatch = "stack-scope-mismatch";

	/// <summary>
	/// Comparison is exact and case-sensitive, so "Axis-Match" or " axis-match" is rejected.
	/// </summary>
	public static bool IsValid(string matchKind) =>
		matchKind == AxisMatch || matchKind == StackScopeMismatch;
}

/// <summary>Canonical phase axis-match verdicts.</summary>
public static class PhaseAxisVerdicts
{
	public const string Hint = "hint";
	public const string Deny = "deny";

	public static bool IsValid(string verdict) =>
		verdict == Hint || verdict == Deny;
}

/// <summary>
/// Phase-axis expression tokens:
/// <c>*</c> any value, <c>-</c> absent, <c>+</c> present, otherwise exact match.
/// </summary>
public static class PhaseAxisMatchTokens
{
	public const string Any = "*";
	public const string Absent = "-";
	public const string Present = "+";

	public static bool IsToken(string expression)
		=> expression == Any || expression == Absent || expression == Present;

	/// <summary>
	/// Evaluates one axis expression against an axis value.
	/// Exact expression matches use OrdinalIgnoreCase.
	/// </summary>
	public static bool Matches(string expression, string axisValue)
	{
		// Null and whitespace-only inputs collapse to empty, so a value of "  " counts as absent:
		// it matches "-" but not "+".
		var expr = (expression ?? string.Empty).Trim();
		var value = (axisValue ?? string.Empty).Trim();

		return expr switch
		{
			Any => true,
			Absent => value.Length == 0,
			Present => value.Length > 0,
			_ => value.Length > 0 && string.Equals(expr, value, StringComparison.OrdinalIgnoreCase),
		};
	}
}
