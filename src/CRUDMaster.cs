/// <summary>
/// The part of a store that master records use: the JSON kept in the table for one id.
/// </summary>
public interface CRUDMaster<T> where T : class, JsonSerializer, new()
{
	string GetSerializeFromDB(string id);
}
