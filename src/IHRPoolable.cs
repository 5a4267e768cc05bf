/// <summary>
/// Declares the one ResetAdapter call that an implementing type must provide.
/// </summary>
public interface IHRPoolable
{
    void ResetAdapter();
}
