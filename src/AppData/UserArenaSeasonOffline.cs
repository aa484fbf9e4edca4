/*
 * Arena season record that reports itself as offline and, besides the inherited master season,
 * lazily looks up and caches an offline master season by the same Id, cleared together in its own
 * ResetRef.
 */
using static CommonObj;
using MiniJSON;

namespace AppData
{
	public class UserArenaSeasonOffline : UserArenaSeason, JsonSerializer, UserModel
    {

		public UserArenaSeasonOffline ()
		{
		}

        private MasterArenaSeasonOffline _masterArenaSeasonOffline;

        public MasterArenaSeasonOffline MasterArenaSeasonOffline
        {
            get
            {
                if (_masterArenaSeasonOffline == null)
                {
                    _masterArenaSeasonOffline = CRUDFactory.GetCRUDByModel<MasterArenaSeasonOffline>().FindById(Id);
                }
                return _masterArenaSeasonOffline;
            }
        }

        public override bool isOfflineSeason()
        {
            return true;
        }

        /// <summary>
        /// Hides the base method rather than overriding it, so a call through a UserArenaSeason
        /// reference runs the base version and leaves _masterArenaSeasonOffline set.
        /// </summary>
        public new void ResetRef()
        {
            _masterArenaSeason = null;
            _masterArenaSeasonOffline = null;
        }
    }
}
