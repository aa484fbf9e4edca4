// Stand-in for Google Analytics for Unity (AppViewHitBuilder, global namespace): a screen-view hit.
using System.Collections.Generic;

public class AppViewHitBuilder : HitBuilder<AppViewHitBuilder>
{
    private string _screenName = "";

    public AppViewHitBuilder SetScreenName(string screenName)
    {
        _screenName = screenName;
        return this;
    }

    public string GetScreenName()
    {
        return _screenName;
    }

    internal override IDictionary<string, object> Values()
    {
        return new Dictionary<string, object> { { "screenName", _screenName } };
    }
}
