/// <summary>
/// NONE at 0, then X1 to X4, Y1 to Y5 and Z1 to Z3, thirteen values in all.
/// </summary>
public enum GroupTypeEnum
{
    NONE,
    X1,
    X2,
    X3,
    X4,
    Y1,
    Y2,
    Y3,
    Y4,
    Y5,
    Z1,
    Z2,
    Z3
}
