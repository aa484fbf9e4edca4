/*
 * Shows a tutorial dialog in one of two ways. PassParams takes either (path, title, description[,
 * height]) or a TutorialDialogResource. In the first form, the path is either an asset-bundle
 * prefab placed into imageContainer or a texture loaded into TutorialImage. IsReadyShow stays
 * false only while the prefab is loading. AfterShow lifts the canvas sorting and runs a pending
 * afterShowTrigger once, and OnOKClick reports OK through DialogCallBack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[BasicView]
public class DialogTutorialAViewModel : DialogContext
{
    public TextMeshProUGUI Title;

    public RawImage TutorialImage;

    public Button okBtn;

    public TextMeshProUGUI ButtonText;
    public TextMeshProUGUI Desc;
    public GameObject[] Descriptions;

    public RectTransform bgRect;
    public AttachSound okButtonSound;


    /// <summary>
    /// Set by AutoShowButton and used once by AfterShow, which clears it afterwards.
    /// </summary>
    Action afterShowTrigger = null;

    private GameObject createObj = null;
    public GameObject imageContainer;
    /// <summary>
    /// Backs IsReadyShow. It is false only between the start of a prefab load and its callback.
    /// </summary>
    private bool _isLoadAssetCompleted;

    public override bool IsReadyShow
    {
        get
        {
            return _isLoadAssetCompleted;
        }
    }
    public override void PassParams(params object[] args)
    {
        // A prefab instance from an earlier call is removed before new content is loaded.
        if (createObj != null)
        {
            DestroyImmediate(createObj);
        }

        // Defaults to ready, so the texture path and the resource branch never hold the dialog
        // back.
        _isLoadAssetCompleted = true;

        if (args != null && (args.Length == 3 || args.Length == 4))
        {
            string Path = (string)args[0];
            string Title = (string)args[1];
            string Description = (string)args[2];
            // The image stays invisible until OnChangeLoadedTexture turns its colour white.
            TutorialImage.color = new Color(1, 1, 1, 0);
            this.ButtonText.text = GameDefine.OK;

            CRUD<AppData.MasterResource> crudResource = CRUDFactory.GetCRUDByModel<AppData.MasterResource>();
            AppData.MasterResource masterResource = crudResource.FindById(Path);
            // A path with no master resource, or with a non-bundle type, falls through to a plain
            // texture load.
            if (masterResource != null && masterResource.ResourceType == ResourceTypeEnum.ASSET_BUNDLE)
            {
                _isLoadAssetCompleted = false;
                AssetBundleManager.Instance.LoadPrefab(Path, (GameObject prefab) =>
                {
                    // Marked ready even when the prefab is null, so the dialog can still be shown.
                    _isLoadAssetCompleted = true;
                    if (prefab != null)
                    {
                        createObj = Instantiate(prefab);
                        createObj.transform.SetParent(imageContainer.transform);
                        // Scale is reset after parenting, and the zero offsets that follow make
                        // the instance fill its anchors inside the container.
                        createObj.transform.localScale = new Vector3(1, 1, 1);
                        ((RectTransform)createObj.transform).offsetMin = new Vector2(0, 0);
                        ((RectTransform)createObj.transform).offsetMax = new Vector2(0, 0);
                    }

                }
                );
            }
            else
            {
                TextureManager.Instance.LoadTexture(Path, OnChangeLoadedTexture, false);
            }

            this.Title.text = Title;
            Desc.gameObject.SetActive(true);
            this.Desc.text = Description;

            // stop start rainbow description tutorial.
            var _battleControl = Ref.Battle();
            // The description tint is stopped only while a battle exists.
            if (_battleControl != null)
            {
                TweenColorComponent tween = Desc.GetComponent<TweenColorComponent>();
                if (tween != null)
                {
                    tween.stopTint();
                }
            }

            // Size Text Content
            if (args.Length == 4)
            {
                // The fourth argument sets the panel height only when it is positive, and the
                // width is kept.
                int textSize = (int)args[3];
                if (textSize > 0)
                {
                    bgRect.sizeDelta = new Vector2(bgRect.sizeDelta.x,
                        textSize);
                }
            }

            this.okBtn.gameObject.SetActive(true);

            okButtonSound.Play();

            // Returning here keeps the resource branch below from also running.
            return;
        }

        // Any other non-empty argument list must start with a TutorialDialogResource.
        if (args != null && args.Length > 0)
        {
            TutorialDialogResource resource = (TutorialDialogResource)args[0];
            TutorialImage.color = new Color(1, 1, 1, 0);
            // Step "Y014" gives "textY014", which is then matched case-insensitively against the
            // names of the Descriptions objects.
            String tutorialStep = string.Format("text{0}", resource.StepName);
            Logger.Log(tutorialStep);
            // The OK button is activated here only for step "16050", with an exact match. Other
            // steps leave it as it was.
            if (resource.StepName == "16050")
            {
				this.okBtn.gameObject.SetActive(true);

                okButtonSound.Play();
            }

			if (ButtonText)
            {
                // These three steps show NEXT, and all other steps show OK.
                if (resource.StepName.Equals("Y014", StringComparison.OrdinalIgnoreCase) || resource.StepName.Equals("Y032", StringComparison.OrdinalIgnoreCase) || resource.StepName.Equals("16048", StringComparison.OrdinalIgnoreCase))
                {
                    this.ButtonText.text = GameDefine.NEXT;
                }
                else
                {
                    this.ButtonText.text = GameDefine.OK;
                }
            }

            // Step Y046A loads no texture, so its image stays at alpha 0.
            if (!"Y046A".Equals(resource.StepName, StringComparison.OrdinalIgnoreCase))
            {
                TextureManager.Instance.LoadTexture(resource.ImageResource, OnChangeLoadedTexture, false);
            }

            this.Title.text = resource.Title;

            if (Descriptions != null)
            {
                foreach (var description in Descriptions)
                {
                    // Every description whose name matches is enabled, and all the others are
                    // disabled.
                    if (description.name.Equals(tutorialStep, StringComparison.OrdinalIgnoreCase))
                    {
                        Logger.Log(description.name, tutorialStep);
                        description.SetActive(true);
                    }
                    else
                    {
                        description.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Receives the texture loaded by TextureManager and makes the image visible.
    /// </summary>
    public void OnChangeLoadedTexture(Texture texture)
    {
        if (TutorialImage != null)
        {
            TutorialImage.texture = texture;
            TutorialImage.color = Color.white;
        }
    }

    public void OnOKClick()
    {
        SoundManager._Instance.PlayClick();
        //ok click dialog action.
        DialogCallBack((int)DialogButtonTypeEnum.OK);
    }

    /// <summary>
    /// Doubles the requested order, waits until the end of the frame, then puts the canvas on the
    /// dialog sorting layer. Force dialogs get 10 more, so the default 50 becomes 100, or 110 for a
    /// force dialog.
    /// </summary>
    protected virtual System.Collections.IEnumerator FixContext(int sortingOrder = 50)
    {
        canvasGroup.alpha = 0;

        sortingOrder *= 2;

        yield return new WaitForEndOfFrame();

        canvas.overrideSorting = true;
        canvas.sortingLayerName = DIALOG_SORTING_LAYER_NAME;

        if (IsForceDialog)
        {
            sortingOrder += 10;
        }

        // The order is only ever raised, never lowered.
        if (canvas.sortingOrder < sortingOrder)
        {
            canvas.sortingOrder = sortingOrder;
        }
    }

    public override void AfterShow()
    {
        base.AfterShow();

        // Sorting order 100 is applied only when an OK button is assigned.
        if (okBtn != null)
        {
            okBtn.enabled = true;
            canvas.overrideSorting = true;
            canvas.sortingOrder = 100;
        }
        
        if (afterShowTrigger != null)
        {
            afterShowTrigger();
            // Clearing the trigger makes it run once per AutoShowButton call.
            afterShowTrigger = null;
        }
    }

    private void AutoShowButton()
    {
        // The hidden button comes back, with its sound, 2 seconds after the next AfterShow.
        okBtn.gameObject.SetActive(false);

        afterShowTrigger = new Action(() =>
        {
            RunUtil.RunAfter(this, 2f, new Action(() =>
            {
                okBtn.gameObject.SetActive(true);

                okButtonSound.Play();
            }));
        });
    }

    /// <summary>
    /// Does the same steps as the prefab callback in PassParams: it marks loading done, then places
    /// the instance into imageContainer.
    /// </summary>
    private void OnPrefabLoaded (GameObject prefab) {
        _isLoadAssetCompleted = true;
        if (prefab != null)
        {
            createObj = Instantiate(prefab);
            createObj.transform.SetParent(imageContainer.transform);
            createObj.transform.localScale = new Vector3(1, 1, 1);
            ((RectTransform)createObj.transform).offsetMin = new Vector2(0, 0);
            ((RectTransform)createObj.transform).offsetMax = new Vector2(0, 0);
        }
    }
}
