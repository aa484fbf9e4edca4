using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The tip shown while a battle loads: a tip's title, text and picture (from the tip master),
/// or for an arena battle just the arena's background. The picture is dropped from the tip
/// cache when the tip goes away.
/// </summary>
public class ImproveTipBattleViewModel : MonoBehaviour
{
    public TextMeshProUGUI title;
    public TextMeshProUGUI content;
    public Image image;
    public GameObject tipRoot;
    public GameObject arenaRoot;

    public ContextBackgroundType Background { get; private set; }
    public AppData.MasterTip Tip { get; private set; }

    string imageId;
    // The tip's picture ships with the app (the tips shown before the tutorial), not in the download.
    bool isLocalImage;

    public void InitTipBattle(AppData.MasterTip tip)
    {
        ShowTip(tip, false);
    }

    /// <summary>
    /// Shows one tip of the list, drawn at random. Before the tutorial (isAfterTutorial false) the
    /// tips are the bundled ones, whose pictures are read from the app's own files.
    /// </summary>
    public void Init(List<AppData.MasterTip> tips, bool isAfterTutorial)
    {
        if (tips == null || tips.Count == 0) return;
        ShowTip(tips[Random.Range(0, tips.Count)], !isAfterTutorial);
    }

    void ShowTip(AppData.MasterTip tip, bool localImage)
    {
        Tip = tip;
        isLocalImage = localImage;
        if (tipRoot != null) tipRoot.SetActive(true);
        if (arenaRoot != null) arenaRoot.SetActive(false);
        if (title != null) title.text = tip.Title;
        if (content != null) content.text = tip.Content;
        imageId = localImage ? tip.ImageId : tip.ImageResourceId;
        if (!string.IsNullOrEmpty(imageId))
        {
            System.Action<Sprite> onSprite = sprite =>
            {
                if (image != null)
                {
                    image.sprite = sprite;
                    image.enabled = sprite != null;
                }
            };
            if (localImage)
                StreamingTextureManager.Instance.LoadLocalImageToSprite(imageId, onSprite);
            else
                TextureTipManager.Instance.LoadResourceToSprite(imageId, onSprite);
        }
    }

    public void InitArenaTip(ContextBackgroundType background)
    {
        Background = background;
        if (tipRoot != null) tipRoot.SetActive(false);
        if (arenaRoot != null) arenaRoot.SetActive(true);
        TextureManager.Instance.LoadBackgroundImageToSprite(background, sprite =>
        {
            if (image != null)
            {
                image.sprite = sprite;
            }
        }, true);
    }

    /// <summary>
    /// Waits a frame (the next screen is drawn), drops the tip's picture from the cache and
    /// removes the tip.
    /// </summary>
    public IEnumerator ClearCacheTipBattle()
    {
        yield return null;
        if (!string.IsNullOrEmpty(imageId))
        {
            if (isLocalImage)
                StreamingTextureManager.Instance.ClearCacheById(imageId);
            else
                TextureTipManager.Instance.ClearCacheById(imageId);
        }
        Destroy(gameObject);
    }
}
