/*
 * Marks an arena season as offline; its Serialize hides, rather than overrides, the base method
 * and reads the offline CRUD table.
 */
using Master;
using MiniJSON;
using UnityEngine;

namespace AppData
{
	public class MasterArenaSeasonOffline : MasterArenaSeason
	{
		public MasterArenaSeasonOffline ()
		{
		}

		 new public string Serialize ()
		{
			return CRUDFactory.GetCRUDByModel<MasterArenaSeasonOffline> ().GetSerializeFromDB (Id);
		}
		public override bool IsOffSeasson ()
		{
			return true;
		
		}
	}
}
