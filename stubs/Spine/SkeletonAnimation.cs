// Stand-in for the Spine runtime (SkeletonAnimation, global namespace as in the older spine-unity; also reached through
// `using Spine.Unity;`): the component that shows a skeleton from skeletonDataAsset on a MeshRenderer. Reset (or the
// first use of Skeleton) builds the Skeleton from the asset, or a blank one (no bones, no slots) while there is no
// asset, as the component always has a skeleton to pose; AnimationName/loop and the shader name are kept. Nothing is
// drawn.
using Spine;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
public class SkeletonAnimation : MonoBehaviour
{
    public SkeletonDataAsset skeletonDataAsset;
    public string customShaderName = "";
    public bool isClone;
    public string AnimationName;
    public bool loop;
    public float timeScale = 1f;

    private Skeleton _skeleton;

    /// <summary>The posed skeleton; built from skeletonDataAsset on first use; blank while there is no asset.</summary>
    public Skeleton skeleton
    {
        get
        {
            if (_skeleton == null)
            {
                Initialize();
            }
            return _skeleton;
        }
    }

    public Skeleton Skeleton
    {
        get { return skeleton; }
    }

    private void Awake()
    {
        if (GetComponent<MeshRenderer>() == null)
        {
            gameObject.AddComponent<MeshRenderer>();
        }
        if (GetComponent<MeshFilter>() == null)
        {
            gameObject.AddComponent<MeshFilter>();
        }
    }

    /// <summary>Builds the skeleton again from the current skeletonDataAsset (a blank one when the asset is null).</summary>
    public void Reset()
    {
        Initialize();
    }

    private void Initialize()
    {
        _skeleton = new Skeleton(skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : null);
    }
}
