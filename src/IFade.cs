/// <summary>
/// Requires implementers to expose a readable and writable float Range.
/// </summary>
public interface IFade
{
    float Range { get; set; }
}
