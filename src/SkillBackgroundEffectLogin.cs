/*
 * Registers a tween of the "_Alpha" property on this Image's material one end-of-frame after the
 * object is enabled, when autoCallTween is set. The tween is registered only if the object is
 * active and the material's name equals GameDefine.SKILL_ICON_EFFECT_LOGIN. When fixShader is set,
 * Start replaces the material's shader with one looked up by name.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class SkillBackgroundEffectLogin : MonoBehaviour {

    public bool fixShader;
    private Material _material;

    public bool autoCallTween = true;
    
    private void OnEnable() {
        if (autoCallTween) {
            StartCoroutine(OnInit());
        }
    }

    private void Start() {
        if (fixShader) {
            _material =  gameObject.GetComponent<Image>().material;
            if (_material != null)
            {
                _material.shader = Shader.Find("Custom/BrightNessFlash");
            }
        }
    }

    IEnumerator OnInit() {
        yield return new WaitForEndOfFrame();
        OnCallTween();
    }

    public void OnCallTween() {
        _material = gameObject.GetComponent<Image>().material;
        if (gameObject.activeSelf && _material != null && _material.name == GameDefine.SKILL_ICON_EFFECT_LOGIN) {
            TweenMaterialManager.Instance.SetTweenMaterial(_material, new string[] { "_Alpha" });    
        }
    }
}
