/*
 * Moves a dropped item icon along a curved path to a target and reports its type index when it is
 * done. Init picks the sprite from packs and builds a four-point path, and enabling the object
 * fires the DROP trigger. OnShowComplete starts the move and scale tweens and spawns a particle.
 * The end of the move fires PLUS, and OnPlusComplete then invokes the callback and hides the
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class AniDropItem : MonoBehaviour
{
    [SerializeField]
    private Sprite[] packs;
    [SerializeField]
    private Image image;
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private GameObject particle;
    [SerializeField]
    private float timeTween=0.5f;
    private int typeItem;

    private System.Action<int> _callBack;

    /// <summary>
    /// Path for LeanTween.moveLocal: start, the control point twice, then end. It is cleared and
    /// refilled on each Init.
    /// </summary>
    private Vector3[] vecPath = new Vector3[4];

    private void OnEnable()
    {
        animator.SetTrigger("DROP");
    }

    public void OnShowComplete()
    {
        OnMoveItem(base.gameObject);

        GameObject particleObject = GameObject.Instantiate(particle);
        particleObject.transform.SetParent(this.transform);
        particleObject.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        particleObject.transform.localPosition = Vector3.zero;
        particleObject.SetActive(true);
    }
    public void OnPlusComplete()
    {
        // _callBack is not null-checked, so Init must run before this.
        _callBack(this.typeItem);
        this.gameObject.SetActive(false);
    }
    public void Init(Vector3 start,Vector3 end,System.Action<int> callBack, int typeIndx=0)
    {
        System.Array.Clear(vecPath,0,vecPath.Length);
        this.typeItem = typeIndx;
        this._callBack = callBack;
        // typeIndx must be a valid index into packs, or the array access throws.
        image.sprite = packs[typeItem];
        Vector3 controlPoint;
        controlPoint = new Vector3();
        // The midpoint is shifted 200 units left. For example, start (0,0,0) and end (0,400,0)
        // give (-200,200,0), so the path bows leftward.
        controlPoint = Vector3.Lerp(start, end, 0.5f);
        controlPoint.x -= 200;
        vecPath[0] = start;
        vecPath[1] = controlPoint;
        vecPath[2] = controlPoint;
        vecPath[3] = end;
        this.transform.localPosition = start;
        this.transform.localScale = new Vector3(1, 1, 1);
    }
    private void OnMoveItem(GameObject go)
    {
        // The second setEase replaces the first, so easeInSine is the ease that takes effect.
        LeanTween.moveLocal(go, vecPath, timeTween).setEase(LeanTweenType.easeOutQuad).setOnComplete(onMoveComplete).setEase(LeanTweenType.easeInSine);
        // Shrinks the item to 0.3 scale over the same duration as the move.
        LeanTween.scale(base.gameObject, new Vector3(0.3f, 0.3f, 0.3f), timeTween);
    }

    private void onMoveComplete()
    {
        animator.SetTrigger("PLUS");
    }
}
