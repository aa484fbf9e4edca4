/// <summary>
/// Values kept as int in the user preferences. BOOL: a flag stored with SetInt/GetInt, where 0 (also the
/// default of an unset key) is FALSE.
/// </summary>
public class ValueFormatInt
{
    public enum BOOL
    {
        FALSE = 0,
        TRUE = 1
    }
}
