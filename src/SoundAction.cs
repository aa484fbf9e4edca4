using UnityEngine;

/// <summary>
/// Sound switch of a news item: the news dialog mutes it while the item's detail panel is being
/// opened and unmutes it when the panel is closed.
/// </summary>
public class SoundAction : MonoBehaviour
{
    public bool isMute;
}
