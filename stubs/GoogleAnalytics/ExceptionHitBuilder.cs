// Stand-in for Google Analytics for Unity (ExceptionHitBuilder, global namespace): an exception hit (description,
// fatal). SetUserId keeps the user id that exception hits carry.
using System.Collections.Generic;

public class ExceptionHitBuilder : HitBuilder<ExceptionHitBuilder>
{
    private static string s_userId = "";

    private string _exceptionDescription = "";
    private bool _fatal;

    /// <summary>The user id attached to every exception hit.</summary>
    public static void SetUserId(string userId)
    {
        s_userId = userId ?? "";
    }

    public static string GetUserId()
    {
        return s_userId;
    }

    public ExceptionHitBuilder SetExceptionDescription(string exceptionDescription)
    {
        _exceptionDescription = exceptionDescription;
        return this;
    }

    public ExceptionHitBuilder SetFatal(bool fatal)
    {
        _fatal = fatal;
        return this;
    }

    internal override IDictionary<string, object> Values()
    {
        return new Dictionary<string, object>
        {
            { "exceptionDescription", _exceptionDescription },
            { "fatal", _fatal },
            { "userId", s_userId },
        };
    }
}
