namespace Master
{
    /// <summary>The master-data text table; callers only name it through a using alias.</summary>
    public static class StringTable
    {
    }
}
