/*
 * Holds the display data for one row of a ranking list: rank, star, icon, names, level, like
 * count, the shogo text and icon, plus flags for the top three places and for the viewing player's
 * own row. Every member is a plain get/set over a private field, with no validation and no change
 * notification. Whatever fills the model must therefore finish setting values before a view reads
 * them. Strings start empty, except the two names, which have non-empty defaults.
 */
using UnityEngine;
using Foundation.Databinding.Model;

namespace AppData{
	public class RankingModel 
	{
		/// <summary>
		/// Only code in the same assembly can assign the identifier, and it stays null until set.
		/// </summary>
		public string Id { get; internal set; }

		private bool _isMy = false;

		private string _myRank = string.Empty;

		private string _myStar = string.Empty;

		private string _myIcon = string.Empty;

        /// <summary>
        /// This default is non-empty, so a row whose names are never assigned still shows this text
        /// rather than a blank.
        /// </summary>
        private string _myYellowName = "Test Yellow";

        private string _myWhiteName = "Test White";

		private string _userName = string.Empty;

		private string _myLevel = string.Empty;

		private string _myLike = string.Empty;

        /// <summary>
        /// The three place flags are independent and nothing here stops more than one being true,
        /// so callers must keep them consistent; for example, rank 1 sets Is1st and clears Is2nd
        /// and Is3rd.
        /// </summary>
        private bool _is1st = false;

        private bool _is2nd = false;

        private bool _is3rd = false;

        private string _myShogo = string.Empty;

        private string _myShogoIcon = string.Empty;


        public bool Is1st
        {
            get
            {
                return _is1st;
            }
            set
            {
                _is1st = value;
            }
        }

        public bool Is2nd
        {
            get
            {
                return _is2nd;
            }
            set
            {
                _is2nd = value;
            }
        }

        public bool Is3rd
        {
            get
            {
                return _is3rd;
            }
            set
            {
                _is3rd = value;
            }
        }

		/// <summary>
		/// Marks the row that belongs to the viewing player and is false by default.
		/// </summary>
		public bool IsMy
		{
			get
			{
				return _isMy;
			}
			set
			{
				_isMy = value;
			}
		}
        public string MyShogoIcon
        {
            get
            {
                return _myShogoIcon;
            }
            set
            {
                _myShogoIcon =value;
            }
        }

        public string MyShogo
        {
            get
            {
                return _myShogo;
            }
            set
            {
                _myShogo = value;
            }
        }

        public string MyLike
        {
            get
            {
                return _myLike;
            }
            set
            {
                _myLike = value;
            }
        }

        public string MyLevel
        {
            get
            {
                return _myLevel;
            }
            set
            {
                _myLevel = value;
            }
        }

        public string MyWhiteName
        {
            get
            {
                return _myWhiteName;
            }
            set
            {
                _myWhiteName = value;
            }
        }

        public string MyYellowName
        {
            get
            {
                return _myYellowName;
            }
            set
            {
                _myYellowName = value;
            }
        }

        public string MyIcon
		{
			get
			{
				return _myIcon;
			}
			set
			{
				_myIcon = value;
			}
		}

        public string MyRank
        {
            get
            {
                return _myRank;
            }
            set
            {
                _myRank = value;
            }
        }

		public string MyStar
		{
			get
			{
				return _myStar;
			}
			set
			{
				_myStar = value;
			}
		}

		public string UserName
		{
			get
			{
				return _userName;
			}
			set
			{
				_userName = value;
			}
		}

	}//class
}//namespace
