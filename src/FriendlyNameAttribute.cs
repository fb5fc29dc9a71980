using System;

/// <summary>
/// A readable name and description for a member, for tools; nothing reads them, so it keeps
/// neither and has no effect at run time.
/// </summary>
[AttributeUsage(AttributeTargets.All)]
public class FriendlyNameAttribute : Attribute {
	public FriendlyNameAttribute(string name, string description) {
	}
}
