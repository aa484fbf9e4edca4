/*
 * Flies the attached object from its spawn point to the header's diamond holder, or to the gold
 * holder when isDiamondEffect is off, taking 1 second or 1.25 seconds.
 */
using UnityEngine;

public class AddDiamondEffect : MonoBehaviour
{
    private GameObject target;
    public bool isDiamondEffect = true;

    // Use this for initialization
    void Start()
    {
        if (isDiamondEffect)
        {
            target = SceneManager.Instance.HeaderViewModel.diamondHolder;
        }
        else
        {
            target = SceneManager.Instance.HeaderViewModel.goldHolder;
        }
        LeanTween.move(gameObject, target.transform.position, isDiamondEffect ? 1f : 1.25f).setOnComplete(OnComplete);
    }

    public void OnComplete()
    {
       
    }
}
