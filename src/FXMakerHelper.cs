/*
 * When the object is enabled, turns on one behaviour and renames the object if a name is given.
 * When it is disabled, turns off another behaviour and, if asked, destroys the object after the
 * given delay in seconds.
 */
using UnityEngine;

public class FXMakerHelper : MonoBehaviour
{
    public bool autoDestructOnDisable;
    public float delayAutoDestructOnDisable;
    public Behaviour enableBehavior;
    public Behaviour disableBehavior;
    public string renameOnEnable = string.Empty;

    void OnEnable()
    {
        if (enableBehavior != null) enableBehavior.enabled = true;
        if (renameOnEnable.Length > 0)
        {
            gameObject.name = renameOnEnable;
        }
    }

    void OnDisable()
    {
        if (disableBehavior != null) disableBehavior.enabled = false;
        if (autoDestructOnDisable)
        {
            Destroy(gameObject, delayAutoDestructOnDisable);
        }
    }
}
