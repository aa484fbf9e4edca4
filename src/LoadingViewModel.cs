/*
 * Loading overlay that registers itself with SceneManager. It is shown by moving it to the origin
 * and re-enabling its canvas, and hidden by moving it to (3000, 3000) and restoring its background
 * colour.
 */
using UnityEngine;
using UnityEngine.UI;
public class LoadingViewModel : ModuleContext
{
    public Image BgImage;
    
    private Color originalColor;
    public Color OriginalColor
    {
        get
        {
            return originalColor;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        SceneManager.Instance.LoadingViewModel = this;

        HideLoading();
        BgImage = GetComponent<Image>();
        if (BgImage != null)
        {
            // Remembered so HideLoading can undo the transparent background set by
            // ShowLoadingMonsterDetail.
            originalColor = BgImage.color;
        }
    }
	public void ShowLoadingMonsterDetail()
	{
		if(BgImage != null)
		{
			// Detail variant: the overlay stays in place but with a fully transparent background.
			BgImage.color = Color.clear;
		}
		ShowLoading();
	}
	public void ShowLoading()
	{
		transform.position = Vector3.zero;
		Canvas canvas = GetComponent<Canvas>();

        if (canvas != null)
        {
            // The canvas is switched off and on again after the move.
            canvas.enabled = false;
            canvas.enabled = true;
        }
	}

    public void HideLoading()
    {
        transform.position = new Vector3(3000, 3000, 0);
        if (BgImage != null)
        {
            BgImage.color = OriginalColor;
        }
    }
}
