/*
 * Plays a collection-complete animation prefab with a matching sound, then lets the dialog close.
 * PassParams stops background music, locks closing and reads the duration, prefab name and
 * completion kind. AfterShow loads the prefab and starts WaitePlayAnimation, which instantiates it
 * under AniamtionParent, plays one of two sounds and waits the duration plus half a second. It
 * then unlocks and asks the detail scene to resume its background sound. Until then OnClickOK and
 * the Escape key do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DialogAnimationCollectionCompleteViewModel : DialogContext
{
  private string _animation;
  private bool _isShowTapScreen;
  private float timePlayAnimation;
  private bool isPlayAnimation;
  public GameObject AniamtionParent;

  public string Animation
  {
    get { return _animation; }
    set
    {
      _animation = value;
      NotifyProperty("Animation", _animation);
    }
  }

  public bool IsShowTapScreen
  {
    get
    {
      return _isShowTapScreen;
    }

    set
    {
      _isShowTapScreen = value;
      NotifyProperty("IsShowTapScreen", _isShowTapScreen);
    }
  }

  private GameObject current = null;

  public AudioSource se_norman_Complete;

  public AudioSource se_full_Complete;

  private bool isNormanComplete;
  public override void PassParams(params object[] args)
  {
    base.PassParams(args);
    SoundManager._Instance.StopBGM();
    isPlayAnimation = true;
    if (args != null && args.Length > 0)
    {
      // Expects args[0] as a boxed float (a boxed int fails this cast), args[1] as the prefab name
      // and args[2] as true for a normal completion.
      timePlayAnimation = (float) args[0];
      Animation = args[1].ToString();
      isNormanComplete = (bool) args[2];
    }

    IsShowTapScreen = false;

    if (current != null)
    {
      Destroy(current);
    }
  }

  public override void AfterShow()
  {
    base.AfterShow();

    AssetBundleManager.Instance.LoadPrefab(Animation, (GameObject go) =>
    {
      StartCoroutine(WaitePlayAnimation(go));
    });

  }

  IEnumerator WaitePlayAnimation(GameObject go)
  {
    if (go != null)
    {
      if(current != null)
      {
        Destroy(current);
      }
      // Deactivating the loaded prefab makes the copy start inactive, so it is activated only
      // after being parented and positioned.
      go.SetActive(false);  
      current = GameObject.Instantiate(go);
      current.transform.SetParent(AniamtionParent.transform, false);
      current.transform.localPosition = Vector3.zero;
      current.SetActive(true);
      yield return null;   
      if (isNormanComplete)
      {
        yield return StartCoroutine(SoundManager._Instance.WaitLoadSound(se_norman_Complete));
        if (se_norman_Complete.clip != null)
        {
          se_norman_Complete.outputAudioMixerGroup = SoundManager._Instance.sfxNormal;
          se_norman_Complete.Play();
        }
      }
      else
      {
        yield return StartCoroutine(SoundManager._Instance.WaitLoadSound(se_full_Complete));
        if (se_full_Complete.clip != null)
        {
          se_full_Complete.outputAudioMixerGroup = SoundManager._Instance.sfxNormal;
          se_full_Complete.Play();
        }
      } 
    }

    // This also runs when the prefab failed to load. Example: a duration of 3 unlocks after 3.5
    // seconds.
    yield return new WaitForSeconds(timePlayAnimation + 0.5f);

    isPlayAnimation = false;
    IsShowTapScreen = true;
    yield return null;
    SceneCollectionScreenDetail SceneCollectionScreenDetail = GameObject.FindObjectOfType<SceneCollectionScreenDetail>();
    if(SceneCollectionScreenDetail != null)
    {
      SceneCollectionScreenDetail.PlayBGSound();
    }
  }

  private void Update()
  {
    // Escape goes through OnClickOK, so it is ignored while the animation is playing.
    if (Status == ContextStatus.SHOW)
    {
      if (Input.GetKeyDown(KeyCode.Escape))
      {
        OnClickOK();
      }
    }
  }

  public void OnClickOK()
  {
    if (isPlayAnimation)
    {
      return;
    }
    DialogCallBack();
  }


}
