/// <summary>
/// The type of a native authorization request, its first int.
/// </summary>
public enum CSAuthType
{
}
