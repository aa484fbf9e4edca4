using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One list entry in the news box; tapping it opens the detail view.
/// </summary>
public class NewsItemHandler : MonoBehaviour
{
    public Text Category;
    public Text NumText;
    public Text Content;
    public GameObject newSignal;
    public GameObject Banner;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OpenNews()
    {
        // Needs a NewsHandler on a parent object, otherwise the call throws.
        GetComponentInParent<NewsHandler>().ShowNewsDetail();
    }
}
