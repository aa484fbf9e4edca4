/*
 * Holds one entry of the recommended-monster list: the master monster, its thumbnail and title,
 * the hint text and the display flags, as bindable properties.
 */
using Foundation.Databinding.Model;
using AppData;

namespace UI
{
	public class RecommendMonster
	{
		/// <summary>
		/// _masterMonster must be non-null, since its thumbnail and title are read at once;
		/// CurShowBtn holds the button type as an int.
		/// </summary>
		public RecommendMonster (MasterMonster _masterMonster, bool _isOwner, string _content, bool _showGachaText, int _curShowBtn, bool _textKiller)
		{
			CurMonster = _masterMonster;
			IsOwner = _isOwner;
			Icon = _masterMonster.ThumbnailImageId;
			TitleMonster = CurMonster.Title;
			MonsterHint = _content;
			IsShowGachaText = _showGachaText;
			CurShowBtn = _curShowBtn;
			IsShowTextKiller = _textKiller;
		}

		public MasterMonster CurMonster { get; set; }
		public string Icon { get; set; }
		public bool IsOwner { get; set; }
		public string TitleMonster { get; set; }
		public string MonsterHint { get; set; }
		public bool IsShowGachaText { get; set; }
		public int CurShowBtn { get; set; }
		public bool IsShowTextKiller { get; set; }
	}
}
