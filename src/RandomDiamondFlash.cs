/*
 * Gives a diamond sprite its own material copy at start, then fires one of three animator triggers
 * chosen at random. OnRandomNextAni is public and can be called again to fire another trigger.
 */
using UnityEngine;
using Foundation.Databinding.Model;

public class RandomDiamondFlash : MonoBehaviour
{
    // animation trigger : TYPE_1, TYPE_2, TYPE_3 

    public Animator animator;
    public SpriteRenderer spriteRenderer;

    void Start()
    {
        spriteRenderer.material = CreateMaterialInstance(spriteRenderer.material);
        OnRandomNextAni();
    }

    public void OnRandomNextAni()
    {
        // The upper bound of the int overload is exclusive, so rand is 1, 2 or 3, which gives
        // TYPE_1 to TYPE_3.
        var rand = Random.Range(1, 4);
        var parameter = "TYPE_";
        parameter += rand.ToString();
        animator.SetTrigger(parameter);
    }

    Material CreateMaterialInstance(Material source)
    {
        // Each renderer gets its own copy, so material changes do not reach other sprites.
        // DontSave keeps the copy out of saved scenes.
        var material = new Material(source);
        material.shaderKeywords = source.shaderKeywords;
        material.hideFlags = HideFlags.DontSave;
        return material;
    }
}
