/// <summary>
/// Sortable item with a settable string key and read-only untyped data.
/// </summary>
public interface ISort
{
    string SortKey { get; set; }

    object SortData { get; }
}
