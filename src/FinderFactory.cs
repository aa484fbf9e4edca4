/// <summary>
/// Wraps the model's CRUD store from CRUDFactory in a new BaseFinder.
/// </summary>
public class FinderFactory {

    public static Finder<T> GetCRUDByModel<T>() where T : class, JsonSerializer, new()
    {
        return new BaseFinder<T>(CRUDFactory.GetCRUDByModel<T>());
    }
}
