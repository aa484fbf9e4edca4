/*
 * Relays animation events from the timeline to the AniGetStartGachi content, skipping each call
 * when no content is assigned.
 */
using UnityEngine;
public class AniContentTimeline : MonoBehaviour
{
    public AniGetStartGachi content;

    public void OnRankUp()
    {
        if (content != null) content.OnRankUp();
    }

    public void OnRankDown()
    {
        if (content != null) content.OnRankDown();
    }

    public void OnSetStarState()
    {
        if (content != null) content.OnSetStarState();
    }

    /// <summary>
    /// Every completion event runs the same star check, which gains or loses stars by the stored
    /// win flag.
    /// </summary>
    public void OnShowComplete()
    {
        if (content != null) content.OnCheckStarState();
    }

    public void OnRankUpComplete()
    {
        if (content != null) content.OnCheckStarState();
    }

    public void OnRankDownComplete()
    {
        if (content != null) content.OnCheckStarState();
    }
}
