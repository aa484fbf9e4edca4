using UnityEngine;

namespace Battle
{
	/// <summary>
	/// The label over a coop roulette: the member's name (status1) and its state (status2),
	/// shown while the member's turn in the coop attack is on.
	/// </summary>
	public class CoopPlayerName : MonoBehaviour
	{
		public TMPro.TextMeshProUGUI textStatus1;
		public TMPro.TextMeshProUGUI textStatus2;
		public GameObject root;
		// Seconds the label takes to fade in.
		public float fadeTime = 0.3f;

		public string status1;
		public string status2;

		public void OnActive(bool animate)
		{
			if (textStatus1 != null)
			{
				textStatus1.text = status1;
			}
			if (textStatus2 != null)
			{
				textStatus2.text = status2;
			}
			GameObject target = root != null ? root : gameObject;
			target.SetActive(true);
			if (animate)
			{
				target.transform.localScale = Vector3.zero;
				LeanTween.scale(target, Vector3.one, fadeTime).setEase(LeanTweenType.easeOutBack);
			}
			else
			{
				target.transform.localScale = Vector3.one;
			}
		}

		public void OnDeactive()
		{
			GameObject target = root != null ? root : gameObject;
			LeanTween.cancel(target);
			target.SetActive(false);
		}
	}
}
