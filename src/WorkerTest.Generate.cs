/*
 * Test component with Inspector buttons that start and stop a repeating empty worker and play a
 * result banner with its sounds.
 */
using UnityEngine;
using System;


[System.Serializable]
public class TestAP
{
	public AttachPrefab ap;
	public SoundTypeEnum begin;
	public SoundTypeEnum end;
}

[BasicView]
public class WorkerTest : BetterBehaviour
{
	public Worker worker;

	public TestAP win;
	public TestAP lose;
	public TestAP draw;
	public TestAP giveup;

	void Start()
	{
	}

	void Update()
	{
	}

	[Show]
	void WorkerStart()
	{
	}

	[Show]
	void WorkerStartLoom()
	{
		worker = Worker.Do(() =>
		{
		},
			() =>
			{
			},
		 0, true, 1000);
	}

	[Show]
	void StopWorkerLoom()
	{
		worker.RequestStop();
	}

	void End(TestAP test)
	{
		Animator anim = null;
		// anim is set in the first callback and used in the second, so the load must call them in
		// that order and the prefab needs an Animator among its children.
		test.ap.CreateAsyncFinal(go =>
		{
			anim = go.GetComponentInChildren<Animator>();
		}, () =>
		{
			SoundManager._Instance.StopBGM();
			SoundManager._Instance.PlaySFX(test.begin);

			anim.SetTrigger("SHOW");
			// Hides the banner after a delay of 4, with an optional end sound, then destroys it
			// after 2 more.
			Run.After(4, () =>
			{
				anim.ResetTrigger("SHOW");
				anim.SetTrigger("HIDE");

				if (test.end != SoundTypeEnum.NONE)
					SoundManager._Instance.PlaySFX(test.end);

				Run.After(2, () =>
				{
					test.ap.DestroyObjIns();
				});
			});
		});
	}

	[Show]
	public void Win()
	{
		End(win);
	}

	[Show]
	public void Lose()
	{
		End(lose);
	}

	[Show]
	public void Draw()
	{
		End(draw);
	}

	[Show]
	public void Giveup()
	{
		End(giveup);
	}
}
