/// <summary>
/// Wraps a parameter string so that ToString returns exactly the string given to the constructor.
/// </summary>
public class Field
{
    readonly string parameter;

    public Field(string parameter)
    {
        this.parameter = parameter;
    }

    public override string ToString()
    {
        return parameter;
    }
}
