/*
 * Pooled floating damage number. Active shows the object and places it at a world or local
 * position. It picks a spawn offset, enables either the normal or the critical label, and tweens
 * it upward in a style chosen by DamageScale. A delayed callback then hides it again. Show and
 * Hide hide objects by moving them offscreen through ShowObj, not by deactivating them, and they
 * also set the CanvasGroup alpha.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{

	public class DamageEffect : MonoPool
	{
		public CanvasGroup canvasGroup;
		public GameObject position;
		public CylefenNumText numLabel;
		public CylefenNumText numCriticalLabel;

		public override void Show()
		{
			base.Show();
			// Puts the root back at local zero; Active then overwrites the position with
			// startPosition.
			ShowObj(transform, true);
			canvasGroup.alpha = 1.0f;
		}

		public override void Hide()
		{
			base.Hide();
			ShowObj(transform, false);
			canvasGroup.alpha = 0f;
		}

		public void Active(Vector3 startPosition, long num, DamageScale damageScale, bool isEnemy, bool isCritical, bool isFever, bool isLocal = false)
		{
			Show();
			if (isEnemy)
			{
				var zoomRatio = GameController.Instance.camPath.GetZoomFactor();
				// Enemy numbers follow the camera zoom, so a zoom factor of 1.5 gives a local
				// scale of 3.
				transform.localScale = Vector3.one * 2f * zoomRatio;
			}
			if (isLocal)
			{
				transform.localPosition = startPosition;
			}
			else
			{
				transform.position = startPosition;
			}

			Vector3 spawn = Vector3.zero;
			Vector3 scale = Vector3.one;
			if (isEnemy)
            {
				spawn = new Vector3(0, 10, -10);
				if(isFever)
				{
					var list = new List<Vector3>();
					list.Add(new Vector3(-1.0f, 1.5f, 0));
					list.Add(new Vector3(1.0f, 1.5f, 0));
					list.Add(new Vector3(0, 0, 0));
					list.Add(new Vector3(-1.0f, -1.5f, 0));
					list.Add(new Vector3(-1.0f, -1.5f, 0));
					// Random.Range with int arguments excludes the maximum, so the index is 0 to
					// 4; the last two entries are equal, so that offset comes up two times in
					// five.
					spawn = list[UnityEngine.Random.Range(0, list.Count)];
				}
			}
			position.transform.localPosition = spawn;
			position.transform.localScale = scale;

			// Both labels are parked offscreen first, because a pooled instance may still show the
			// label from its last use.
			ShowObj(numLabel.transform, false);
			ShowObj(numCriticalLabel.transform, false);

			var label = numLabel;
			if (isCritical)
			{
				label = numCriticalLabel;
			}
			ShowObj(label.transform, true);

			label.transform.localScale = Vector3.one;
			label.Text = num.ToString();

			float tweenTime = 0.5f;
			// The label rises 40 units for enemies and 30 otherwise, so a non-fever enemy spawn of
			// (0,10,-10) tweens to (0,50,-10).
			Vector3 target = spawn;
			if (isEnemy)
            {
				target.y += 40f;
			}
            else
            {
				target.y += 30f;
			}

			switch (damageScale)
			{
				case DamageScale.Small:
					Utils.TweenPosition(position, target, tweenTime, LeanTweenType.easeOutExpo);
					// The label grows 0.3s after the move starts, well inside the object's
					// lifetime; the null check covers a label destroyed in the meantime.
					RunUtil.RunAfter(this, 0.3f, () =>
					{
						if (null != label)
							Utils.TweenScale(label.gameObject, Vector3.one * 1.2f, tweenTime, LeanTweenType.easeInQuad);
					});
					break;
				case DamageScale.Normal:
					if (position != null)
					{
						label.transform.localScale = Vector3.one * 1.5f;
						Utils.TweenPosition(position, target, tweenTime, LeanTweenType.easeOutExpo);
					}
					break;
				case DamageScale.Big:
					Utils.TweenPosition(position, target, tweenTime, LeanTweenType.easeOutBack);

					RunUtil.RunAfter(this, 0.3f, () =>
					{
						if (null != label)
							Utils.TweenScale(label.gameObject, Vector3.one * 2f, tweenTime, LeanTweenType.easeOutBack);
					});
					break;
			}

			float timeWait = 1.2f;
			if(isFever)
            {
				timeWait = 0.8f;
			}

			// The number stays up 1.2s, or 0.8s in fever, and Hide then drops the alpha to zero
			// ready for reuse.
			RunUtil.RunAfter(this, timeWait, () =>
			{
				if (null != gameObject)
					Hide();
			});
		}

		/// <summary>
		/// Shown objects sit at local zero; hidden ones go to x=3000, far outside the view.
		/// </summary>
		private void ShowObj(Transform trans, bool show)
		{

			trans.localPosition = show ? Vector3.zero : new Vector3(3000, 0f, 0f);
		}
	}

}
