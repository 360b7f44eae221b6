using System;

/// <summary>
/// Marks a class whose objects are written to the save file.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class SerializeInFileAttribute : Attribute
{
}
