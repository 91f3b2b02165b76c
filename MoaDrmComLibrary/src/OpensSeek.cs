/// <summary>
/// Seek origin: the start, the current position, or the end.
/// </summary>
public enum OpensSeek
{
    set,
    cur,
    end
}
