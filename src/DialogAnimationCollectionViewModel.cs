/*
 * Plays a reveal sequence for up to four monster images at a time, working through the list in
 * batches of four until it is used up, then closes the dialog. PassParams stores the image id
 * list, a limit flag and an optional limit text. AfterShow starts the PlayAnimationNewAction
 * coroutine. That coroutine enables one to four MeshRenderers, streams a texture onto each through
 * LoadCoopTexture, picks the banner ImageId from the collection config and replays the start
 * animation. When more than four ids remain it drops the first four and restarts itself; otherwise
 * it reports result 0 through DialogCallBack. AfterHide clears the character image cache that the
 * loads fill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// class hiển thị các monster vừa grow lên
/// </summary>
public class DialogAnimationCollectionViewModel : DialogContext
{
    #region Data
    //renderer của 4 con monster
    public MeshRenderer Char01;

    public MeshRenderer Char02;

    public MeshRenderer Char03;

    public MeshRenderer Char04;

    // report comopnent animation phóng bể coop
    public GameObject animStart;

    // report comopnent animation summon
    public AttachPrefab textSummon;
    #endregion

    #region Binding UIs
    public DialogAnimationCollectionViewModel()
    {
    }

    /// <summary>
    /// This is the same list object the caller passed in. PlayAnimationNewAction removes shown ids
    /// from it, so the caller's list shrinks as well.
    /// </summary>
    public List<string> listLargsImage;
    private string _imageId;

    public string ImageId
    {
        get { return _imageId; }
        set
        {
            _imageId = value;
            NotifyProperty("ImageId", _imageId);
        }
    }

    private string _textLimit;
    /// <summary>
    /// Chooses between the new and the limit banner image, and only matters while TextLimit is
    /// empty.
    /// </summary>
    private bool isLimit = false;
    public string TextLimit
    {
        get { return _textLimit; }
        set
        {
            _textLimit = value;
            NotifyProperty("TextLimit", _textLimit);
        }
    }



    /// <summary>
    /// pass param from show context
    /// </summary>
    /// <param name="args"></param>
    public override void PassParams(params object[] args)
    {
        // Expected args are a List<string> of image ids, a bool limit flag and, optionally, a
        // third value whose ToString becomes TextLimit. TextLimit is cleared first so text from an
        // earlier show does not carry over. With fewer than two args, the list and the flag keep
        // their previous values.
        base.PassParams(args);
        //khởi tạo biến nếu được khởi tạo bên ngoài
        TextLimit = string.Empty;
        if (args != null && args.Length >= 2)
        {
            listLargsImage = ((List<string>)args[0]);
            isLimit = (bool)args[1];
            if (args.Length == 3)
            {
                TextLimit = args[2].ToString();
            }
        }
    }
    #endregion

    /// <summary>
    ///     Khi hiện xong thì chạy animation
    /// </summary>
    public override void AfterShow()
    {
        base.AfterShow();

        StartCoroutine("PlayAnimationNewAction");
    }


    /// <summary>
    /// khi close context xong thì xóa cache ảnh
    /// </summary>
    public override void AfterHide()
    {
        base.AfterHide();
        CharacterImageManager.Instance.ClearCache();
    }

    /// <summary>
    /// hiển thị animation
    /// </summary>
    /// <returns></returns>
    private IEnumerator PlayAnimationNewAction()
    {
        animStart.SetActive(false);
        if (listLargsImage!=null && listLargsImage.Count > 0)
        {
            // Slots by count: one id uses Char02, two use Char02 and Char03, three use Char01 to
            // Char03, and four or more fill all four renderers with the first four ids.
            switch (listLargsImage.Count)
            {
                case 1:
                    Char01.gameObject.SetActive(false);
                    Char02.gameObject.SetActive(true);
                    Char03.gameObject.SetActive(false);
                    Char04.gameObject.SetActive(false);
                    LoadCoopTexture(listLargsImage[0], Char02.material);
                    break;
                case 2:
                    Char01.gameObject.SetActive(false);
                    Char02.gameObject.SetActive(true);
                    Char03.gameObject.SetActive(true);
                    Char04.gameObject.SetActive(false);
                    LoadCoopTexture(listLargsImage[0], Char02.material);
                    LoadCoopTexture(listLargsImage[1], Char03.material);
                    break;
                case 3:
                    Char01.gameObject.SetActive(true);
                    Char02.gameObject.SetActive(true);
                    Char03.gameObject.SetActive(true);
                    Char04.gameObject.SetActive(false);
                    LoadCoopTexture(listLargsImage[0], Char01.material);
                    LoadCoopTexture(listLargsImage[1], Char02.material);
                    LoadCoopTexture(listLargsImage[2], Char03.material);
                    break;
                default:
                    Char01.gameObject.SetActive(true);
                    Char02.gameObject.SetActive(true);
                    Char03.gameObject.SetActive(true);
                    Char04.gameObject.SetActive(true);
                    LoadCoopTexture(listLargsImage[0], Char01.material);
                    LoadCoopTexture(listLargsImage[1], Char02.material);
                    LoadCoopTexture(listLargsImage[2], Char03.material);
                    LoadCoopTexture(listLargsImage[3], Char04.material);
                    break;
            }
        }
        // hiển thị text limit nếu có
        if (!string.IsNullOrEmpty(TextLimit))
        {
            // A non-empty TextLimit wins and clears the banner image; otherwise isLimit picks
            // LimitImageForAnim or NewImageForAnim.
            ImageId = string.Empty;
        }
        else
        {
            if (!isLimit)
            {
                ImageId = SF.Get<CollectionRewardService>().CollectionConfig.NewImageForAnim;
            }
            else
            {
                ImageId = SF.Get<CollectionRewardService>().CollectionConfig.LimitImageForAnim;
            }
        }
        // Waits one frame so the binding and renderer changes apply before animStart is switched
        // back on. Turning it off at the top and on here restarts its animation for each batch.
        yield return null;

        SoundManager._Instance.PlaySFX(SoundTypeEnum.COOP_MODE, null, false);
        animStart.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        textSummon.EnableImmediately(0);
        // Example: with 6 ids, the first pass shows ids 0 to 3, waits 3 seconds and removes them.
        // The restarted pass then shows the remaining 2 in Char02 and Char03, waits 2 seconds and
        // calls back. With a null or empty list the renderers keep their previous state, and the
        // dialog still closes after 2 seconds.
        if (listLargsImage != null && listLargsImage.Count>4)
        {
            yield return new WaitForSeconds(3);
            listLargsImage.RemoveRange(0, 4);
            // Restarted by name, the same way AfterShow starts it.
            StartCoroutine("PlayAnimationNewAction");
        }
        else
        {
            yield return new WaitForSeconds(2);
            DialogCallBack(0);
        }
    }

    /// <summary>
    /// method dùng để load ảnh từ key lên mesh renderer
    /// </summary>
    /// <param name="largeImageId"></param>
    /// <param name="material"></param>
    public void LoadCoopTexture(string largeImageId, Material material)
    {
        // The texture is applied in the callback once CharacterImageManager finishes loading, so a
        // renderer can show its old texture until then. The material reference is captured for
        // that later call.
        CharacterImageManager.Instance.LoadResourceToTexture(largeImageId, MonsterImageEnum.CHAIN_CUT_IN, td =>
        {
            GameUtil.SetMaterialTexture(material, td);
        });
    }

}
