using Foundation.Databinding.Model;

/// <summary>
/// One row of the arena class reward list: the rank range text and the class icon id.
/// </summary>
public class ClassRankingController : ObservableObject
{
    private string _title = string.Empty;
    private string _iconImage = string.Empty;

    public string Title
    {
        get { return _title; }
        set
        {
            _title = value;
            NotifyProperty("Title", value);
        }
    }

    public string IconImage
    {
        get { return _iconImage; }
        set
        {
            _iconImage = value;
            NotifyProperty("IconImage", value);
        }
    }
}
