/*
 * Each frame, when the world x or y has changed, sets the local position to Utils.farPosition and
 * back, then stores the new world position.
 */
using Battle;
using UnityEngine;

public class CheatPosition2 : MonoBehaviour
{
    /// <summary>
    /// Starting at farPosition makes the first Update refresh, unless the object already sits
    /// there.
    /// </summary>
    private Vector3 lastPosition = Utils.farPosition;

    private void Update()
    {
        var changedPosition = transform.position;

        if (changedPosition.x != lastPosition.x || changedPosition.y != lastPosition.y)
        {
            UpdatePosition();
        }
    }

    private void UpdatePosition()
    { 
        var changedPosition = transform.localPosition;

        transform.localPosition = Utils.farPosition;
        transform.localPosition = changedPosition;
        
        lastPosition = transform.position;
    }
}
