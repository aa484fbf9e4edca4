// Stand-in for Google Analytics for Unity (Fields, global namespace): names of tracker fields. CUSTOM_DIMENSION is the
// prefix to which a dimension's index is appended ("cd" + 3); ToString gives the name.
public class Fields
{
    public sealed class FieldName
    {
        private readonly string _name;

        public FieldName(string name)
        {
            _name = name;
        }

        public override string ToString()
        {
            return _name;
        }
    }

    public static readonly FieldName CUSTOM_DIMENSION = new FieldName("&cd");
}
