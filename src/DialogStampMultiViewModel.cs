/*
 * Runs the multiplayer battle stamp picker, which has two tabs: normal stamps read from the
 * battle's monster panel, and guild stamps read from GuildService. Two scroll views take turns as
 * the visible page at x 608 and the hidden page at 1224 (right) or -1 (left); sliding swaps them,
 * and isFirstPage records which view is showing. The normal tab always has two pages, and icons
 * 0–3 sit on the first view and 4 and up on the second. The guild tab pages through its list four
 * stamps at a time, and its page number wraps between 1 and maxPageStamp. The current tab and page
 * are stored back on the battle object so they come back when the dialog reopens.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Battle;
using AppData;
using BattleProto;
using UnityEngine.UI;
using TMPro;
using Player = Battle.Player;
public class DialogStampMultiViewModel : DialogContext {
	/// <summary>
	/// True while ScrollView is the visible view. ScrollView2 is visible when it is false.
	/// </summary>
	private bool isFirstPage = true;
	public RectTransform ScrollView;
	public RectTransform ScrollView2;
	public ScrollRect ScrollRect;

	public RectTransform SlidePanel;
	/// <summary>
	/// Icons for both views in one array. On the guild tab, each view's four slots are refilled
	/// with the page held in currentPageStamp.
	/// </summary>
	public Image[] arrStampIcon;
	Vector2 scrollPos;

	public AttachSound stampSound;
	/// <summary>
	/// Set while a slide animation runs so that page-turn input is ignored until ChangeLeft clears
	/// it.
	/// </summary>
	bool isSlideDone;

	public Sprite SpriteNone;

	public Image ButtonTabNormal;
	public Image ButtonTabGuild;

	public TextMeshProUGUI TextTabNormal;
	public TextMeshProUGUI TextTabGuild;

	public GameObject ButtonTabNormalInactive;

	/// <summary>
	/// Set in BeforeLoad when another player in the battle shares the local guild id.
	/// </summary>
	private bool isHaveMemberGuild;

	/// <summary>
	/// Guild stamps are offered only in a MULTI battle, with a guild id present and at least one
	/// guildmate in the match.
	/// </summary>
	private bool isActiveStampGuild(){
		if(MultiGuildService._Instance.guildId != null
			&& Ref.Battle() != null && Ref.Battle().model.BattleInfo == BattleType.MULTI){
			return isHaveMemberGuild;
		}
		return false;
	}

	public override bool IsCache { get { return true; } }

	private bool isTabNormal = true;
	private List<MasterGuildStamp> listStampGuildBattle = new List<MasterGuildStamp>();

	/// <summary>
	/// One-based page index for the guild tab. On the normal tab maxPageStamp is fixed at 2, and on
	/// the guild tab it is recomputed from the list size.
	/// </summary>
	private int currentPageStamp = 1;
	private int maxPageStamp = 2;

	public override void BeforeLoad ()
	{
		base.BeforeLoad ();
		isFirstPage = true;
		isSlideDone = false;

		// Without an active battle the tab, page and guildmate state are all left as they were.
		if(Ref.Battle() != null){
			if(MultiGuildService._Instance.guildId != null
				&& Ref.Battle() != null && Ref.Battle().model.BattleInfo == BattleType.MULTI){
				for(int i =0; i<Ref.Battle().model.Players.Count; i++){
					Player player = Ref.Battle().model.Players[i];
					if(player != null && player.IsMine == false){
						PlayerData data = player.Data;
						if(data != null && data.GuildId != null && data.GuildId != string.Empty
							&& data.GuildId == MultiGuildService._Instance.guildId){
							isHaveMemberGuild = true;
						}
					}
				}
			}

			currentPageStamp = Ref.Battle().CurrentPageStamp;

			// The tab flag is set to the opposite of the stored tab so that OnChangeTabBtnClick
			// takes the switching branch and redraws the icons. If guild stamps are inactive, the
			// guild call does nothing and the tab stays flagged normal.
			bool lastTabNormal = Ref.Battle().IsStampNormalTab;

			if(lastTabNormal){
				isTabNormal = false;
				OnChangeTabBtnClick(false);

			}else{
				isTabNormal = true;
				OnChangeTabBtnClick(true);
			}

			if(!isActiveStampGuild()){
				ButtonTabNormalInactive.SetActive(true);
			}
		}
	}

	public override void PassParams (params object[] args)
	{
		base.PassParams (args);
		SetPanelPos ();
	}

	/// <summary>
	/// 맨 처음 패널포지션 위치 세팅
	/// </summary>
	public void SetPanelPos(){
		// Puts the visible view at 608 and the hidden one off to the right at 1224.
		if(isFirstPage == true){
			ScrollView.localPosition = new Vector3(608f,0f,0f);
			ScrollView2.localPosition = new Vector3(1224f,0f,0f);
		}else{
			ScrollView.localPosition = new Vector3(1224f,0f,0f);
			ScrollView2.localPosition = new Vector3(608f,0f,0f);
		}
	}

	/// <summary>
	/// 스탬프 패널 종료버튼
	/// </summary>
	public void OnCloseThisDialog(){
		// Returns code 1 to the dialog caller. A stamp click returns 10.
		DialogCallBack (1);

	}

	/// <summary>
	/// 스탬프 선택버튼 클릭
	/// </summary>
	/// <param name="stamp">Stamp.</param>
	public void OnStampClick(int stamp){
		DialogCallBack (10);

		if(stampSound != null)
		{
			stampSound.Play (false);
		}

		// The dialog hides itself when there is no battle, team 0 is empty, or none of its
		// characters belongs to the local player.
		if (Ref.Battle () == null || Ref.Battle().teams[0].characters.Count <= 0)
		{
			Hide();
			return;
		}

		CharacterControl player = Ref.Battle().teams[0].characters.FirstOrDefault (c => c != null && c.Player.IsMine);

		if (player == null)
		{
			Hide();
			return;
		}

		var panel = Ref.Battle ().battleUI.monsterPanel;
		var playerIndex = 0;

		bool isCoop = false;

		// Finds the local character's slot in the monster panel, or in the coop roulettes during a
		// coop turn. If no match is found, index 0 is used.
		if (Ref.Battle().model.curTurn.info.type != TurnEnum.Coop || Ref.Battle().coop == null)
		{
			for(int i = 0; i < panel.monsterItems.Count; i++)
			{
				if (player.character.code == panel.monsterItems[i].character.code)
				{
					playerIndex = i;
					break;
				}
			}
		}
		else
		{
			isCoop = true;
			var roulettes = Ref.Battle().coop.coopRoulettes;

			for(int i = 0; i < roulettes.Count; i++)
			{
				if (player.character.code == roulettes[i].roulette.character.code)
				{
					playerIndex = i;
					break;
				}
			}
		}



		if(isTabNormal){

			var userStamp = panel.GetStampAtPosition (stamp);

			if(userStamp != null && userStamp.MasterStamp != null){
			
				string id = userStamp.MasterStamp.Id;

				panel.InitStamp(playerIndex, id, isCoop);

			}
		}else{

			if(listStampGuildBattle == null || listStampGuildBattle.Count == 0){
				listStampGuildBattle = SF.Get<GuildService> ().GetListGuildStamp (true);
			}

			// Maps a slot to a place in the guild list. For example, page 2 with slot 5 gives 4 +
			// 1 = 5, and slots 1 and 5 map alike because of % 4.
			int clickIdx = ((currentPageStamp - 1) * 4) + (stamp % 4);

			// Slots that go past the end of the list are ignored.
			if(clickIdx < listStampGuildBattle.Count){
				SceneManager.Instance.MyPageRealScene.FlyController.OnEmoClickBattle(listStampGuildBattle[clickIdx].GuildStampId);
			}
		}

	}
		



	public void OnLeftBtnClick(bool isTurnLeft){
		
		// Turn input is ignored while a slide is running.
		if(isSlideDone == false){
			isSlideDone = true;
			ScrollRect.enabled = false;

			if(isTabNormal == false){
				if(isTurnLeft){
					currentPageStamp--;
					if(currentPageStamp == 0){
						currentPageStamp = maxPageStamp;
					}
				}else{
					currentPageStamp++;
					if(currentPageStamp > maxPageStamp){
						currentPageStamp = 1;
					}
				}

				Ref.Battle().CurrentPageStamp = currentPageStamp;

			}else{
				// On the normal tab, stores the page about to be shown, which is the opposite of
				// the current one.
				Ref.Battle().IsFirstPageStampNormal = !isFirstPage;
			}

			// Must run before isFirstPage flips, because SlidePage and reloadImageInView read the
			// page that is showing now to decide which view to fill and move.
			SlidePage(isTurnLeft);

			isFirstPage = !isFirstPage;
		}
	}

	public void OnChangeTabBtnClick(bool changeTabGuild){
		if(changeTabGuild && isTabNormal){

			// If guild stamps are inactive, this branch does nothing and the normal tab stays
			// selected.
			if(isActiveStampGuild()){
				if(Ref.Battle() != null){
					if(listStampGuildBattle == null || listStampGuildBattle.Count == 0){
						listStampGuildBattle = SF.Get<GuildService> ().GetListGuildStamp (true);
					}

					for (int i = 0; i < arrStampIcon.Length; i++) {
						int resIndex = i;

						// 설정 범위 안에 있는것만
						if(i < 4 && isFirstPage){
							// Only the slots of the visible view get paged indices. Slots on the
							// hidden view keep their raw index i, so page 1 shows items 0–7 across
							// both views.
							resIndex = ((currentPageStamp - 1) * 4) + (i % 4);
						}else if(i >= 4 && isFirstPage == false){
							resIndex = ((currentPageStamp - 1) * 4) + (i % 4);
						}

						// 페이지 슬라이드 -> 탭일 때
						if(resIndex < listStampGuildBattle.Count){
							var userStamp = listStampGuildBattle[resIndex];

							if(userStamp != null){

								Image iconTabGuild = arrStampIcon[i];

								TextureManager.Instance.LoadResourceToSprite(userStamp.GuildStampId, spr => {
									if(spr != null && iconTabGuild != null){
										iconTabGuild.sprite = spr;
										iconTabGuild.type = Image.Type.Simple;
									}
								}, false);
							}
						}else{
							Image iconTabGuild = arrStampIcon[i];
							iconTabGuild.sprite = SpriteNone;
							iconTabGuild.type = Image.Type.Sliced;
						}
					}
				}

				ButtonTabNormal.color = new Color32(56,58,65,255);
				ButtonTabGuild.color = new Color32(255,255,255,255);

				VertexGradient vertexTabNormal = new VertexGradient(new Color32(240,240,240,255),new Color32(240,240,240,255),new Color32(153,153,153,255),new Color32(153,153,153,255));

				TextTabNormal.colorGradient = vertexTabNormal;

				VertexGradient vertexTabGuild = new VertexGradient(new Color32(136,229,28,255),new Color32(136,229,28,255),new Color32(21,192,67,255),new Color32(21,192,67,255));

				TextTabGuild.colorGradient = vertexTabGuild;

				isTabNormal = false;
				Ref.Battle().IsStampNormalTab = false;

				//인앱 건 줄 스탬프 전체 떄 문에 페이지 넘기기 계산
				int restStampGuild = listStampGuildBattle.Count % 4;

				// Page count is the list size divided by 4, rounded up, with a minimum of 1. For
				// example, 10 stamps give (10-2)/4 = 2, plus 1 for the remainder, so 3 pages. An
				// empty list gives 0, raised to 1.
				maxPageStamp = (listStampGuildBattle.Count - restStampGuild) / 4;

				if(restStampGuild > 0){
					maxPageStamp++;
				}

				if(maxPageStamp == 0){
					maxPageStamp = 1;
				}

			}
		}else if(changeTabGuild == false && isTabNormal == false){
			if(Ref.Battle() != null){
				var panel = Ref.Battle ().battleUI.monsterPanel;

				// Each slot shows the monster panel's stamp at the same position, or SpriteNone
				// when that position has no stamp.
				for (int i = 0; i < arrStampIcon.Length; i++) {

					var userStamp = panel.GetStampAtPosition (i);

					if(userStamp != null){

						Image iconTabNormal = arrStampIcon[i];

						TextureManager.Instance.LoadResourceToSprite(userStamp.MasterStamp.IconId, spr => {
							if(spr != null && iconTabNormal != null){
								iconTabNormal.sprite = spr;
								iconTabNormal.type = Image.Type.Simple;
							}
						}, false);
					}else{
						Image iconTabNormal = arrStampIcon[i];
						iconTabNormal.sprite = SpriteNone;
						iconTabNormal.type = Image.Type.Sliced;
					}
				}
			}

			isTabNormal = true;
			Ref.Battle().IsStampNormalTab = true;

			ButtonTabNormal.color = new Color32(255,255,255,255);
			ButtonTabGuild.color = new Color32(56,58,65,255);

			VertexGradient vertexTabSelectNormal = new VertexGradient(new Color32(240,240,240,255),new Color32(240,240,240,255),new Color32(153,153,153,255),new Color32(153,153,153,255));

			TextTabGuild.colorGradient = vertexTabSelectNormal;

			VertexGradient vertexTabNormal = new VertexGradient(new Color32(78,215,218,255),new Color32(78,215,218,255),new Color32(8,98,170,255),new Color32(8,98,170,255));

			TextTabNormal.colorGradient = vertexTabNormal;

			// Returns to the two fixed normal pages and to the page stored by OnLeftBtnClick.
			maxPageStamp = 2;

			//탭 변경했을 때 저장된 페이지로 돌아감
			isFirstPage = Ref.Battle().IsFirstPageStampNormal;

			SetPanelPos();
		}
	}

	/// <summary>
	/// Refills only the hidden view, the one about to slide in, with the current guild page. It
	/// does nothing on the normal tab.
	/// </summary>
	public void reloadImageInView(){
		if(isTabNormal){
			return;
		}

		if(isFirstPage){
			for(int i = 4; i<arrStampIcon.Length; i++){
				int resIndex = ((currentPageStamp - 1) * 4) + (i % 4);

				if(resIndex < listStampGuildBattle.Count){
					var userStamp = listStampGuildBattle[resIndex];

					if(userStamp != null){

						Image iconTabGuild = arrStampIcon[i];

						TextureManager.Instance.LoadResourceToSprite(userStamp.GuildStampId, spr => {
							if(spr != null && iconTabGuild != null){
								iconTabGuild.sprite = spr;
								iconTabGuild.type = Image.Type.Simple;
							}
						}, false);
					}
				}else{
					Image iconTabGuild = arrStampIcon[i];
					iconTabGuild.sprite = SpriteNone;
					iconTabGuild.type = Image.Type.Sliced;
				}
			}
		}else{
			for(int i = 0; i<4; i++){
				int resIndex = ((currentPageStamp - 1) * 4) + (i % 4);

				if(resIndex < listStampGuildBattle.Count){
					var userStamp = listStampGuildBattle[resIndex];

					if(userStamp != null){

						Image iconTabGuild = arrStampIcon[i];

						TextureManager.Instance.LoadResourceToSprite(userStamp.GuildStampId, spr => {
							if(spr != null && iconTabGuild != null){
								iconTabGuild.sprite = spr;
								iconTabGuild.type = Image.Type.Simple;
							}
						}, false);
					}
				}else{
					Image iconTabGuild = arrStampIcon[i];
					iconTabGuild.sprite = SpriteNone;
					iconTabGuild.type = Image.Type.Sliced;
				}
			}
		}
	}

	/// <summary>
	/// 스탬프 패널 슬라이드 
	/// </summary>
	/// <param name="IsLeft">If set to <c>true</c> is left.</param>
	public void SlidePage(bool IsLeft){
		// Loads the incoming view's icons before it moves.
		reloadImageInView();

		// Places the incoming view on the side it enters from: right (1200) when turning left,
		// left (-1) otherwise. Then it tweens both views for 0.2 s so that the incoming view ends
		// at 608.
		if(isFirstPage == true){
			if(IsLeft){
				ScrollView2.localPosition = new Vector3(1200f,0f,0f);
				// Both tweens call ChangeLeft, so it runs twice per slide. It only resets state,
				// so running it twice does no harm.
				LeanTween.moveLocalX(ScrollView.gameObject, -1f, 0.2f).setOnComplete(ChangeLeft);
				LeanTween.moveLocalX(ScrollView2.gameObject, 608f, 0.2f).setOnComplete (ChangeLeft);
			}else{
				ScrollView2.localPosition = new Vector3(-1f,0f,0f);
				LeanTween.moveLocalX(ScrollView.gameObject,1224f, 0.2f).setOnComplete (ChangeLeft);
				LeanTween.moveLocalX(ScrollView2.gameObject, 608f, 0.2f).setOnComplete (ChangeLeft);
			}
		}else{
			if(IsLeft){
				ScrollView.localPosition = new Vector3(1200f,0f,0f);
				LeanTween.moveLocalX(ScrollView2.gameObject, -1f, 0.2f).setOnComplete (ChangeLeft);
				LeanTween.moveLocalX(ScrollView.gameObject, 608f, 0.2f).setOnComplete (ChangeLeft);
			}else{
				ScrollView.localPosition = new Vector3(-1f,0f,0f);
				LeanTween.moveLocalX(ScrollView2.gameObject, 1224f, 0.2f).setOnComplete (ChangeLeft);
				LeanTween.moveLocalX(ScrollView.gameObject, 608f, 0.2f).setOnComplete (ChangeLeft);
			}
		}
	}

	/// <summary>
	/// Unlocks paging, turns dragging back on and puts the drag panel back at its rest position, x
	/// -911.
	/// </summary>
	public void ChangeLeft(){
		isSlideDone = false;
		ScrollRect.enabled = true;
		SlidePanel.GetComponent<RectTransform> ().localPosition = new Vector3(-911,64,0);
	}

	public void OnEndDragScrollRect(){
		ScrollRect.enabled = false;
		// A drag counts as a page turn only when it moves more than 50 units from the rest x of
		// -911. A smaller drag just springs back.
		if(SlidePanel.localPosition.x < -961){
			OnLeftBtnClick (true);
		}else if(SlidePanel.localPosition.x > -861){
			OnLeftBtnClick (false);
		}
		LeanTween.moveLocalX(SlidePanel.gameObject, -911, 0.2f).setOnComplete(ChangeLeft);
	}

	public void OnSlideChange(){
		// While dragging, moves the hidden view to the side it would enter from: right for a drag
		// to the left, left for a drag to the right.
		if(SlidePanel.localPosition.x <= -911){
			if(isFirstPage){
				ScrollView2.localPosition = new Vector3(1224f,0f,0f);
			}else{
				ScrollView.localPosition = new Vector3(1224f,0f,0f);
			}
		}else{
			if(isFirstPage){
				ScrollView2.localPosition = new Vector3(-1f,0f,0f);
			}else{
				ScrollView.localPosition = new Vector3(-1f,0f,0f);
			}
		}
	}
}
