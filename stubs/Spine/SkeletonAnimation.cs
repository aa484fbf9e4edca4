// Stand-in for the Spine runtime (SkeletonAnimation, global namespace as in the older spine-unity; also reached through
// `using Spine.Unity;`): the component that shows a skeleton from skeletonDataAsset on a MeshRenderer. Reset (or the
// first use of Skeleton) builds the Skeleton from the asset; AnimationName/loop and the shader name are kept. No
// animation is played and nothing is drawn.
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

    /// <summary>The posed skeleton; built from skeletonDataAsset on first use; null while there is no asset.</summary>
    public Skeleton skeleton
    {
        get
        {
            if (_skeleton == null && skeletonDataAsset != null)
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

    /// <summary>Builds the skeleton again from the current skeletonDataAsset (none when the asset is null).</summary>
    public void Reset()
    {
        _skeleton = null;
        if (skeletonDataAsset != null)
        {
            Initialize();
        }
    }

    private void Initialize()
    {
        _skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData(false));
    }
}
