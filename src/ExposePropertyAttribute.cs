using System;

/// <summary>
/// Marks a property for the editor's inspector; it has no effect at run time.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class ExposePropertyAttribute : Attribute {
}
