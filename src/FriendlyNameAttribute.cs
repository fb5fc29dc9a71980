using System;

/// <summary>
/// A readable name and description for a member, for tools; it has no effect at run time.
/// </summary>
[AttributeUsage(AttributeTargets.All)]
public class FriendlyNameAttribute : Attribute {
	public FriendlyNameAttribute(string name, string description) {
		this.name = name;
		this.description = description;
	}

	public readonly string name;
	public readonly string description;
}
