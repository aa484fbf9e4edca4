/*
 * Shows one guild member's monster in a slot of a scrolling list. UpdateData loads a Spine
 * skeleton asynchronously by the member's animation id and tints it with the colour that
 * ModernLoopScrollGuildMembers gives for the slot index. It then asks CheckEffect to attach an
 * awake effect prefab under effectRoot. The stored animationId lets a repeat call for the same
 * monster skip the reload and only refresh the member and effect. UpdateAlpha later fades the
 * skeleton and toggles the effect, while Update puts the Spine/Skeleton shader back every frame.
 */
#pragma warning disable 649 
using UnityEngine;

public class Item : ModuleContext {
    public MeshRenderer characterMeshRenderer;


    public SkeletonAnimation characterSkeletonAnimation;

    /// <summary>
    /// Backing field; the setter publishes each assignment, null included, through NotifyProperty.
    /// </summary>
    AppData.UserGuildMember _userGuildMember;
    public AppData.UserGuildMember UserGuildMember {
        get {
            return _userGuildMember;
        }
        set {
            _userGuildMember = value;
            NotifyProperty("UserGuildMember", _userGuildMember);
        }
    }

    public ModernLoopScrollGuildMembers ModernLoopScrollGuildMembers;
    public GameObject effectAwake;
    public Transform effectRoot;

    /// <summary>
    /// Reset to false on each new skeleton load so that the next UpdateAlpha clears the
    /// "customshadow" slot once more.
    /// </summary>
    public bool isCheckShadow = false;

    /// <summary>
    /// Animation id of the skeleton currently loaded or being loaded; UpdateData compares against
    /// it to decide whether a reload is needed.
    /// </summary>
    public string animationId;

    /// <summary>
    /// Calls SetActive only when the state actually changes, and does nothing while no effect has
    /// been instantiated.
    /// </summary>
    public void SetActiveEffect(bool isActive) {
        if (effectAwake != null && effectAwake.activeSelf != isActive) {
            effectAwake.SetActive(isActive);
        }
    }


    void Update() {
        FixShader();
    }
    /// <summary>
    /// Puts the material back on Spine/Skeleton whenever it carries another shader; because it
    /// edits sharedMaterial, every renderer sharing that material sees the change.
    /// </summary>
    void FixShader() {
        if (characterMeshRenderer != null && characterMeshRenderer.sharedMaterial != null) {
            if (characterMeshRenderer.sharedMaterial.shader.name != "Spine/Skeleton") {
                characterMeshRenderer.sharedMaterial.shader = Shader.Find("Spine/Skeleton");
            }
        }
    }

    /// <summary>
    /// A null member hides the slot and turns the effect off; index is used only to look up the
    /// tint from the scroll list.
    /// </summary>
    public void UpdateData(AppData.UserGuildMember userGuildMember, int index = 0) {
        if (userGuildMember == null) {
            UserGuildMember = userGuildMember;
            characterSkeletonAnimation.enabled = false;
            characterMeshRenderer.enabled = false;
            SetActiveEffect(false);
            return;
        }

        // Reloads when no member was shown before, or when the new master monster's animation id
        // differs. For example, two calls for id "A" take the else branch and keep the current
        // skeleton.
        if ((UserGuildMember == null) || (userGuildMember != null && userGuildMember.UserInfo.FriendMonster.MasterMonster != null && userGuildMember.UserInfo.FriendMonster.MasterMonster.AnimationId != animationId)) {
            // The renderer stays hidden until the asset arrives, so the previous monster is not
            // shown with the new data.
            characterMeshRenderer.enabled = false;
            UserGuildMember = userGuildMember;

            if (userGuildMember.UserInfo.FriendMonster.MasterMonster == null) {
                SetActiveEffect(false);
                return;
            }
            animationId = userGuildMember.UserInfo.FriendMonster.MasterMonster.AnimationId;
            isCheckShadow = false;
            AssetBundleManager.Instance.LoadSkeletonGacha(animationId, (SkeletonDataAsset skeletonAsset) => {
                if (characterSkeletonAnimation != null && skeletonAsset != null) {
                    characterSkeletonAnimation.enabled = true;
                    characterSkeletonAnimation.skeletonDataAsset = skeletonAsset;
					// Reset rebuilds the skeleton from the new data asset, so the shadow slot
					// lookup and the tint have to come after it.
					characterSkeletonAnimation.Reset();
	                var shadow = characterSkeletonAnimation.Skeleton.FindSlot("customshadow");
					if (shadow != null) {
						shadow.Attachment = null;
					}
                    // All four channels from GetAlpha are copied into the skeleton tint, not only
                    // alpha.
                    Color alpha = ModernLoopScrollGuildMembers.GetAlpha(index);
                    characterSkeletonAnimation.skeleton.A = alpha.a;
                    characterSkeletonAnimation.skeleton.B = alpha.b;
                    characterSkeletonAnimation.skeleton.R = alpha.r;
                    characterSkeletonAnimation.skeleton.G = alpha.g;

                    characterSkeletonAnimation.customShaderName = "Spine/Skeleton";

					characterMeshRenderer.enabled = true;
					// Applied right after enabling so the first frame drawn already uses
					// Spine/Skeleton.
					FixShader();
                    CheckEffect(userGuildMember.UserInfo.FriendMonster);
                }
            }, false);
        } else {
            UserGuildMember = userGuildMember;
            CheckEffect(userGuildMember.UserInfo.FriendMonster);
        }
    }

    /// <summary>
    /// With a member, applies the tint and shows the effect only when alpha is nonzero; with no
    /// member, it hides the slot instead.
    /// </summary>
    public void UpdateAlpha(Color color) {
        if (UserGuildMember != null) {
            if (characterSkeletonAnimation != null && characterSkeletonAnimation.skeleton != null) {
                characterSkeletonAnimation.skeleton.A = color.a;
                characterSkeletonAnimation.skeleton.B = color.b;
                characterSkeletonAnimation.skeleton.R = color.r;
                characterSkeletonAnimation.skeleton.G = color.g;
            }
            SetActiveEffect(color.a != 0);
        } else {
            characterSkeletonAnimation.enabled = false;
            characterMeshRenderer.enabled = false;
        }
        // Runs once per load and only after a skeleton exists; while it is still null the flag
        // stays false, so the next call tries again.
        if (!isCheckShadow) {
            if(characterSkeletonAnimation != null && characterSkeletonAnimation.Skeleton != null ) {
                var shadow = characterSkeletonAnimation.Skeleton.FindSlot("customshadow");
                if (shadow != null) {
                    shadow.Attachment = null;
                }
                isCheckShadow = true;
            }
        }
    }

    /// <summary>
    /// Keeps the existing effect only when its name matches the monster's attribute type and a
    /// resource name exists. Otherwise it destroys the effect and loads a new one when the resource
    /// name is nonempty, so an empty name leaves no effect.
    /// </summary>
    public void CheckEffect(AppData.UserMonster UserMonster) {
        string resourceName = SF.Get<AwakeService>().GetEffectAwake(UserMonster, false);
        if (effectAwake == null || effectAwake.name != UserMonster.AttributeType.ToString() || string.IsNullOrEmpty(resourceName)) {
            if (effectAwake != null) {
                GameObject.Destroy(effectAwake);
            }
            if (!string.IsNullOrEmpty(resourceName)) {
                AssetBundleManager.Instance.LoadPrefab(
                    resourceName,
                    (GameObject go) => {
                        if (go != null) {
                            effectAwake = GameObject.Instantiate(go);
                            // Named by attribute type so that a later CheckEffect can recognise
                            // and reuse it.
                            effectAwake.name = UserMonster.AttributeType.ToString();
                            effectAwake.transform.SetParent(effectRoot, false);
                            effectAwake.transform.localPosition = new Vector3(0, 0.35f, 0);
                            effectAwake.transform.localRotation = Quaternion.Euler(new Vector3(345, 0, 0));
                            effectAwake.transform.localScale = new Vector3(1.2f, 1.0f, 1.0f);
                            MeshRenderer[] mrs = effectAwake.GetComponentsInChildren<MeshRenderer>(true);
                            foreach (var item in mrs) {
                                // Meshes go to -3 and particles to -1, so particles draw over the
                                // effect's meshes within the same sorting layer.
                                item.sortingOrder = -3;
                            }
                            var renders = effectAwake.GetComponentsInChildren<ParticleSystem>(true);
                            foreach (var item in renders) {
                                item.gameObject.AddComponent<ParticalScaling>();
                                var renderer = item.GetComponent<Renderer>();
                                renderer.sortingOrder = -1;
                            }
                        }
                    }, null);
            }

        } else {
            SetActiveEffect(true);
        }
    }

}
