/// <summary>
/// A record kept in a CRUD table: the JsonSerializer members under the table-record name.
/// </summary>
public interface CRUDInterface : JsonSerializer
{
}
