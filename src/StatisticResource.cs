/*
 * Singleton tally of resource sizes for monster assets. GetGameResources builds, from all master
 * monsters, one dictionary of large-image ids and one of animation ids. AddSizeForGameResource
 * adds each reported size to totalSize and stores it on the first entry that matches.
 * ShowLogDetail walks each category and sums its sizes.
 */
using System;
using System.Collections.Generic;
using AppData;
using UnityEngine;
using Object = UnityEngine.Object;

public class StatisticResource
{
	private class GameResource
	{
		public string id;
		public long   size;
	}

	private static StatisticResource _instance;

	protected StatisticResource() { }

	/// <summary>
	/// Created lazily on first access, without locking.
	/// </summary>
	public static StatisticResource Instance {
		get {
			if (_instance == null)
				_instance = new StatisticResource();
			return _instance;
		}
	}

	public long totalSize = 0;

	private enum GameResourceTypeEnum
	{
		FullImageMonster = 0,
		AnimationMonster = 1,
	}

	private Dictionary<GameResourceTypeEnum, Dictionary<string, GameResource>>
		listResource = new Dictionary<GameResourceTypeEnum, Dictionary<string, GameResource>>();

	public void GetGameResources()
	{
		var masterMonsters = CRUDFactory.GetCRUDByModel<MasterMonster>().GetListAll();
		var listFullImageMonster = new Dictionary<string, GameResource>();
		var listAnimationMonster = new Dictionary<string, GameResource>();
		foreach (var masterMonster in masterMonsters) {
			// Large images are recorded only for monsters with a non-blank AnimationId. The key
			// check skips ids that several monsters share.
			if (masterMonster.AnimationId != null && masterMonster.AnimationId.Trim() != string.Empty &&
			    !listFullImageMonster.ContainsKey(masterMonster.LargeImageId)) {
				var resource = new GameResource();
				resource.id = masterMonster.LargeImageId;
				listFullImageMonster.Add(resource.id, resource);
			}

			if (masterMonster.AnimationId != null && masterMonster.AnimationId.Trim() != string.Empty &&
			    !listAnimationMonster.ContainsKey(masterMonster.AnimationId)) {
				var resource = new GameResource();
				resource.id = masterMonster.AnimationId;
				listAnimationMonster.Add(resource.id, resource);
			}
		}

		// Dictionary.Add throws if a category key already exists, so this can succeed only once
		// per instance.
		listResource.Add(GameResourceTypeEnum.FullImageMonster, listFullImageMonster);
		listResource.Add(GameResourceTypeEnum.AnimationMonster, listAnimationMonster);
	}

	public void AddSizeForGameResource(string id, long size)
	{
		// totalSize grows even when the id matches no entry.
		totalSize += size;
		// An id present in both categories updates only the first one found.
		foreach (var pair in listResource) {
			if (pair.Value.ContainsKey(id)) {
				GameResource resource = null;
				pair.Value.TryGetValue(id, out resource);

				// A repeat call for the same id overwrites size, while totalSize counts every
				// call.
				resource.size = size;
				return;
			}
		}
	}

	public void ShowLogDetail()
	{
		foreach (var pair in listResource) {
			var totalValue = 0L;
			foreach (var resourceUnit in pair.Value) {
				totalValue += resourceUnit.Value.size;
			}
		}
	}
}
