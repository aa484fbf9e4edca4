/*
 * Polls each frame, logging a warning, until NcEffectBehaviour reports safe, then preloads every
 * listed AttachPrefab. With iResetPosition set, each one's OnCreateGo is first replaced so that
 * created copies move to the local origin.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Battle;

[BasicView]
public class AttachPrefabPreloads : BetterBehaviour {
	public bool iResetPosition;
	public List<AttachPrefab> AttachPrefabs;
	
	[Show]
	private void Start () {
		this.StartCoroutine(StartTurn());
	}
	
	public IEnumerator StartTurn() {
		while(!NcEffectBehaviour.IsSafe()) {
			Logger.LogWarningFormat(this, "Some Battle Prefabs Loading....");
			yield return null;
		}
		if (iResetPosition) {
			AttachPrefabs.ForEach(ap => {
				if (ap != null) ap.OnCreateGo = gos => {
					foreach(var imgo in gos) {
						imgo.transform.localPosition = Vector3.zero;
					}
					
				};
			});
		}
		AttachPrefabs.ForEach(ap => {if(ap != null)ap.Preload();});
	}

	[Show]
	public void GetAllAp() {
		GetComponentsInChildren<AttachPrefab>(true).ToList().ForEach(e => {
			if (!AttachPrefabs.Contains(e)) {
				AttachPrefabs.Add(e);
			}
		});
	}

	[Show]
	public void Clear() {
		AttachPrefabs.Clear();
	}
}
