using System.Collections.Generic;
using UnityEngine;
using BriteLix;

/// <summary>
/// Runs the looping material effects (blinking icons, glowing texts): each registered material has
/// float properties (e.g. "_Alpha") that go 0 to 1 and back every PERIOD seconds while its tween
/// plays. Tweens are found by material name; a stopped tween leaves its properties at 1.
/// </summary>
public class TweenMaterialManager : Singleton<TweenMaterialManager>
{
    private const float PERIOD = 1f;

    private class TweenItem
    {
        public Material Material;
        public string[] Properties;
        public bool Playing;
    }

    private readonly List<TweenItem> tweens = new List<TweenItem>();
    private float time;

    /// <summary>
    /// Registers the material (or changes its properties) and plays its tween.
    /// </summary>
    public void SetTweenMaterial(Material material, string[] properties)
    {
        if (material == null)
        {
            return;
        }
        TweenItem item = tweens.Find(t => t.Material == material);
        if (item == null)
        {
            item = new TweenItem { Material = material };
            tweens.Add(item);
        }
        item.Properties = properties ?? new string[0];
        item.Playing = true;
    }

    public void PlayTweenByName(string name)
    {
        foreach (TweenItem item in tweens)
        {
            if (item.Material != null && item.Material.name == name)
            {
                item.Playing = true;
            }
        }
    }

    public void StopTweenByName(string name)
    {
        foreach (TweenItem item in tweens)
        {
            if (item.Material != null && item.Material.name == name)
            {
                item.Playing = false;
                Apply(item, 1f);
            }
        }
    }

    private static void Apply(TweenItem item, float value)
    {
        foreach (string property in item.Properties)
        {
            item.Material.SetFloat(property, value);
        }
    }

    private void Update()
    {
        tweens.RemoveAll(t => t.Material == null);
        time += Time.unscaledDeltaTime;
        float value = Mathf.PingPong(time * 2f / PERIOD, 1f);
        foreach (TweenItem item in tweens)
        {
            if (item.Playing)
            {
                Apply(item, value);
            }
        }
    }
}
