/*
 * Switches the news box between the item list (Container) and a detail panel, pointing the box's
 * ScrollRect content at whichever one is shown. Start records the detail background's position,
 * and each ShowNewsDetail call restores it, so every opened detail starts at that position.
 * Enabling the object always returns to the list view.
 */
using Foundation;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class NewsHandler : MonoBehaviour
{
    public GameObject NewsBox;
    public GameObject Container;
    public GameObject NewsDetail;
    public GameObject bg;

    Vector2 posBg;

    // Use this for initialization
    void Start()
    {
        posBg = bg.transform.localPosition;
    }

    private void OnEnable()
    {
        NewsDetail.SetActive(false);
        Container.SetActive(true);
        NewsBox.GetComponent<ScrollRect>().content = Container.GetComponent<RectTransform>();
    }


    // Update is called once per frame
    void Update()
    {

    }

    public void CloseNewsBox()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
    }

    public void ShowNewsDetail()
    {
        Container.SetActive(false);

        ResetNewsDetails();

        NewsDetail.SetActive(true);
        // Scrolling now moves bg, whose position was reset to the value recorded in Start just
        // above.
        NewsBox.GetComponent<ScrollRect>().content = bg.GetComponent<RectTransform>();
    }

    public void CloseNewsDetail()
    {
        NewsDetail.SetActive(false);
        Container.SetActive(true);
        NewsBox.GetComponent<ScrollRect>().content = Container.GetComponent<RectTransform>();
    }

    public void ResetNewsDetails()
    {
        bg.transform.localPosition = posBg;
    }
}
