using System;
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
	/// <summary>
	/// HP bar of a fighter (over an enemy or in a member panel): the front bar shows the HP at
	/// once, the back bar follows it down over a short time so the loss stays visible.
	/// </summary>
	public class HpControl : MonoBehaviour
	{
		public Image hpBar;
		public Image hpBarDelay;
		// Fill lost per second by the back bar.
		public float delaySpeed = 1f;

		long curHp;
		long maxHp;

		public float Percent
		{
			get { return maxHp <= 0 ? 0f : Mathf.Clamp01((float)curHp / maxHp); }
		}

		/// <summary>
		/// Shows cur of max; with force (or when HP rose) the back bar jumps with the front one.
		/// </summary>
		public void UpdateHp(long cur, long max, bool force)
		{
			bool rose = cur > curHp;
			curHp = Math.Max(0, cur);
			maxHp = max;
			if (hpBar != null)
			{
				hpBar.fillAmount = Percent;
			}
			if (hpBarDelay != null && (force || rose))
			{
				hpBarDelay.fillAmount = Percent;
			}
		}

		void Update()
		{
			if (hpBarDelay != null && hpBarDelay.fillAmount > Percent)
			{
				hpBarDelay.fillAmount = Mathf.Max(Percent, hpBarDelay.fillAmount - delaySpeed * Time.deltaTime);
			}
		}
	}
}
