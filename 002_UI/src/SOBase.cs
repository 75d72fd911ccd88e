/// <summary>
/// An empty ScriptableObject subclass with no members of its own.
/// </summary>
public class SOBase : UnityEngine.ScriptableObject {}
