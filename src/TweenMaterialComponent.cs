/*
 * Hands this object's material to TweenMaterialManager when it matches a configured entry. Start
 * collects the material of the Image, TextMeshProUGUI or SpriteRenderer chosen by componentType,
 * can look its shader up again by name, and then runs OnEnable. With autoCallTween set, OnEnable
 * waits for the end of the frame and calls OnCallTween, which matches entries by material name.
 */
using UnityEngine;
using System;
using TMPro;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class TweenMaterialComponent : MonoBehaviour {

    public bool fixShader;
    public ComponentType componentType;
    public IMaterial[] TweenListMaterial;

    public enum ComponentType
    {
        NONE,
        IMAGE,
        TEXTMESH_PRO,
        SPRITE_RENDERER
    }

    [Serializable]
    public struct IMaterial
    {
        public Material Material;
        public string[] MaterialProperties;
    }

    /// <summary>
    /// Filled only in Start; until then OnCallTween finds it empty and does nothing.
    /// </summary>
    List<Material> materialList = new List<Material>();
    public bool autoCallTween = true;
    void OnEnable()
    {
        if (autoCallTween)
        {
            StartCoroutine(OnInit());
        }
    }

    void Start()
    {
        materialList.Clear();
        switch (componentType)
        {
            case ComponentType.IMAGE:
                materialList.Add(gameObject.GetComponent<Image>().material);
                break;
            case ComponentType.TEXTMESH_PRO:
                materialList.Add(gameObject.GetComponent<TextMeshProUGUI>().fontSharedMaterial);
                break;
            case ComponentType.SPRITE_RENDERER:
                materialList.Add(gameObject.GetComponent<SpriteRenderer>().sharedMaterial);
                break;
            case ComponentType.NONE:
                // NONE returns before OnEnable is called, so no tween is requested from here.
                return;
        }
        if (fixShader && materialList.Count>0)
        {
            // Only the first material is touched; its shader is swapped for whatever Shader.Find
            // returns for the same name.
            materialList[0].shader = Shader.Find(materialList[0].shader.name);
        }
        
        // On the first activation OnEnable has already run before Start filled the list, so it is
        // called again here.
        OnEnable();
    }

    IEnumerator OnInit()
    {
        yield return new WaitForEndOfFrame();
        OnCallTween();
    }

    public void OnCallTween()
    {
        // activeSelf checks only this object's own flag, not whether its parents are active.
        if (gameObject.activeSelf && materialList != null && materialList.Count > 0)
        {
            foreach (var tween in TweenListMaterial)
            {
                // Matching is by name only, so every entry whose material name matches is sent to
                // the manager.
                if (materialList[0].name == tween.Material.name)
                {
                    TweenMaterialManager.Instance.SetTweenMaterial(tween.Material, tween.MaterialProperties);
                }
            }
        }
    }
}
