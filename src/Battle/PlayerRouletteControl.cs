/*
 * A battle UI component that drives a rotating trigger lever (triggerRoot) between AngleLeft and
 * AngleRight. It also slides the roulette bar on and off screen and fires the special skill.
 * Player input from dragging, the stop button and the go button is sent through
 * networkView.RpcOtherMeNow to the handlers registered in Awake, and those handlers rotate the
 * lever, change triggerStatus or fire the skill. triggerStatus, rootAngle and isTweening are
 * shared between the drag, tween and UI code, and status changes are dropped while a tween runs.
 * SwitchCharacter has to supply charControl before IsEnableSpecialSkill can return true or
 * UpdateUI can touch the character's battle roulette.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using TMPro;
using AppData;

namespace Battle
{
	/// <summary>
	/// 필드에 보여지는 왼쪽,오른쪽 룰렛 메뉴 [75012]
	/// </summary>
	public class PlayerRouletteControl : BetterBehaviour
	{
		/// <summary>
		/// Reparented under mine or other by ShowRouletteBar, depending on whose turn the bar is
		/// shown for.
		/// </summary>
		public Transform panel;
		public Transform mine;
		public Transform other;
		public Transform rouleteRoot; // 룰렛 공용 (어드밴스드,스피드 설정, 발동 룰렛바)
		public Action OnActiveSpecialSkill;
		public Action OnStopAction;

		// 어드밴스트 바
		const string STATE_1_NAME = "state1";
		public Transform triggerRoot;

		/// <summary>
		/// Off-screen local position (y -650) used by Start, by the hide branch of ShowRouletteBar
		/// and by MoveDown; MoveUp returns to Vector3.zero.
		/// </summary>
		Vector3 hidePos = new Vector3(0, -650, 0);


		/// <summary>
		/// Snap tolerance in degrees: on drag release the lever switches sides only if it is within
		/// this distance of the opposite angle.
		/// </summary>
		const float MinAngle = 15f;

		public float AngleLeft = 180f;
		/// <summary>
		/// Overwritten by DoSwitch with 103.5 or 257, so the right position can sit on either side
		/// of AngleLeft.
		/// </summary>
		public float AngleRight = 103.5f;

		/// <summary>
		/// Resting angle of the lever; UpdateDrag subtracts the swept drag angle from it, and
		/// TweenTarget updates it to each tween target.
		/// </summary>
		float rootAngle;

		public TriggerDragPosition dragPositionHandler;

		public TriggerStatus triggerStatus = TriggerStatus.Left;
		/// <summary>
		/// True while TweenTarget's rotation runs; it blocks the stop button and any
		/// ChangeTriggerStatus call until the tween completes.
		/// </summary>
		bool isTweening;

		Camera uiCamera;

		public enum TriggerStatus
		{
			Left,
			Right
		}

		public GameObject triggerEffect;
		public GameObject specialSkillEnable;
		CharacterControl charControl;

		public GameObject[] leftObjects;
		public GameObject[] rightObjects;

		public List<GameObject> mines;
		public List<GameObject> others;

		public RouletteItemCtrs itemControl;

		public AddChild buffEffect;
		public AddChild deBuffEffect;

		public NetworkView networkView;

		public GameObject stopDown;
		public GameObject goNormal;
		public GameObject goDown;
		public GameObject goDisable;

		public GameObject chain;

		public RectTransform itemCanvas;
		/// <summary>
		/// Original item canvas position captured in Awake; UpdateUI and ShowItems restore it, and
		/// the Right state parks the canvas at y -10000.
		/// </summary>
		Vector2 itemCanvasPosition;

		public GameObject specialArrowRoot;
		public GameObject specialArrow1;
		public GameObject specialArrow2;



		
		/// <summary>
		/// Vector2.zero marks "no drag in progress"; the first UpdateDrag of a drag records the
		/// start point and DoEndDrag clears it.
		/// </summary>
		Vector2 startDragPosition = Vector2.zero;

		bool _isAutoSpecialSkill = false; // 최초 true이면 터치 처리 skip
		public bool IsAutoSpecialSkill
		{
			get
			{
				return _isAutoSpecialSkill;
			}
			set
			{
				_isAutoSpecialSkill = value;
			}
		}

		bool disableStopButton = false;
		public bool DisableTriggerUntilNextTurn { get; set; } // 다음 턴때까지 누가 되어도 전환하지 못하게 한다.

		public bool DisableStopButton
        {
			get
            {
				return disableStopButton;
            }
			set
            {
				disableStopButton = value;
            }
        }

		public BattleControl Battle { get; set; }

		public Player lstPlayer;

		public void Awake()
		{
			// Each RPC is registered under its method name, and these four handlers are the only
			// place where lever angle, trigger status, drag release and skill activation are
			// applied.
			networkView.AddRpc( ChangeTriggerRpc, "ChangeTriggerRpc" );
			networkView.AddRpc( ActiveSpecialSkillRpc, "ActiveSpecialSkillRpc" );
			networkView.AddRpc( UpdateAngleRpc, "UpdateAngleRpc" );
			networkView.AddRpc( EndDragRpc, "EndDragRpc" );


			// The item controller is instantiated at runtime under itemCanvas, so itemControl is
			// only valid after Awake.
			GameObject itemsControl = Utils.AddChild( "Battle/Prefabs/ItemsControl", itemCanvas );
			itemControl = itemsControl.GetComponent<RouletteItemCtrs>();

			// Captured before Start moves the canvas to the roulette root, so this is the layout
			// position later restored by UpdateUI and ShowItems.
			itemCanvasPosition = itemCanvas.anchoredPosition;

			// The stop button reports press and release separately; press runs the stop logic and
			// release only hides the pressed visual.
			btnStopHandler.OnDown = onStopDown;
			btnStopHandler.OnUp = onStopUp;

            Utils.ActiveObject(turnOk, false); // PVE 쓰지 않지만 default true 로 되어 있어  무조건 끔

			// 발동버튼 1프레임 파티클 제거
			NcParticleSystem gaugeShine = rouleteRoot.Find("RevolutionSpark/RevolutionSparkEfx/offset/gauge_shine").GetComponent<NcParticleSystem>();
			// Destroy on a component removes only the NcParticleSystem component, leaving the
			// effect objects themselves in place.
			GameObject.Destroy(gaugeShine);
			NcParticleSystem gaugeLight = rouleteRoot.Find("RevolutionSpark/RevolutionSparkEfx/offset/gauge_light").GetComponent<NcParticleSystem>();
			GameObject.Destroy(gaugeLight);
			NcParticleSystem gauge = rouleteRoot.Find("RevolutionSpark/RevolutionSparkEfx/offset/gauge").GetComponent<NcParticleSystem>();
			GameObject.Destroy(gauge);
        }

        [ContextMenu( "EffectFullGaugePvP" )]
		public void EffectFullGaugePvP()
        {
			Utils.ActiveObject( textFullGaugePvP, true );
			// ePos is captured by the delayed lambda: the text starts at y 0, tweens to y 120 over
			// 1 second from 0.2 seconds, and is hidden at 2 seconds.
			var ePos = textFullGaugePvP.transform.localPosition;
			ePos.y = 0f;
			textFullGaugePvP.transform.localPosition = ePos;
			Run.After( 0.2f, () => 
			{
				ePos.y = 120f;
				Utils.TweenPosition( textFullGaugePvP, ePos, 1f, LeanTweenType.easeOutBack );
			} ).AddTo();

			Run.After( 2f, () => 
			{
				Utils.ActiveObject( textFullGaugePvP, false );
			} ).AddTo();
        }

		void onStopDown( PointerEventData eventData )
		{
			// Presses are ignored while the lever is animating or when DisableStopButton is set.
			if( isTweening || DisableStopButton == true )
			{
				return;
			}

			Utils.ShowObject( stopDown.transform );

			if (OnStopAction != null)
			{
				OnStopAction();
			}

			if( triggerButtonStop != null )
            {
				// triggerButtonStop is one-shot: it is cleared after its first invocation and must
				// be reassigned for the next press.
				triggerButtonStop();
				triggerButtonStop = null;
            }
		}

		void onStopUp( PointerEventData eventData )
		{
			Utils.HideObject( stopDown.transform );
		}

		public void EndDragRpc( byte[] bytes )
		{
			DoEndDrag();
		}

		public void UpdateAngleRpc( byte[] bytes )
		{
			// The angle travels as an 8-byte double (see UpdateAngle) and is narrowed back to
			// float here.
			DoUpdateAngle((float)BitConverter.ToDouble(bytes, 0));
		}

		public void ChangeTriggerRpc( byte[] bytes )
		{
			Turn curTurn = Battle.model.curTurn;
			// Trigger changes apply only during a skill turn and only when the acting character
			// belongs to the local player's team.
			if( curTurn.info.type != TurnEnum.Skill )
			{
				return;
			}

			Player player = Battle.Player( curTurn.character.playerId );

			if( player.team != Battle.Mine.team )
			{
				return;
			}

			int value = Utils.BytesToInt( bytes );

			TriggerStatus status = TriggerStatus.Left;
			// ChangeTrigger encodes Right as 1 and Left as 0, so any positive value selects Right.
			if( value > 0 )
			{
				status = TriggerStatus.Right;
			}

			ChangeTriggerStatus( status );
		}

		public void ActiveSpecialSkillRpc( byte[] bytes )
		{
			ActiveSpecialSkill();
		}

		public void InitSwitch()
		{
			var pref = SF.Get<UserPreferenceService>();
			// Defaults to the right-handed layout when no preference is stored; DoSwitch with save
			// true writes the value back.
			bool isRight = pref.GetBool( ConstStr.KeyIsRight, true );
			DoSwitch( isRight, true );
		}

		void Start()
		{
			// Starts off screen; ShowRouletteBar or MoveUp brings it into view.
			gameObject.transform.localPosition = hidePos;

			// Reset runs UpdateUI for Left, which moves itemCanvas to its saved position; the next
			// lines then override that with the roulette root position.
			Reset();

			//드래그하는 처리
			dragPositionHandler.Init( this );
			Utils.HideObject(stopDown.transform);
			Utils.ActiveObject(goNormal, true);
			Utils.ActiveObject(goDown, false);
			itemCanvas.anchoredPosition = rouleteRoot.localPosition;

			//룰렛 마스크 원본을 다시 원상 복구
			TextureManager.Instance.LoadResourceToSprite(SF.Get<MasterAppSettingService>().GetConfig<CommonResource>().Mask6RouletteImage, 
				(sprite) => { OnSpriteLoaded(mask6Roulette, sprite); });
		}

		//한 컷 기준으로 코스트가 허용되면 슬라이더 인디케이션하기
		void Update()
		{
			// 필살기 켜질 때 경고 UI
			if (IsEnableSpecialSkill() == true)
			{
				Utils.ActiveObject(triggerEffect, true);
				Utils.ActiveObject(turnOk, true); // PVE에서 쓰는 건지 확실하지 않지만 PVE에서는 항상 true.
				Utils.ActiveObject(specialSkillEnable, true);
                // arrowShowState is switched by ActiveSpecialSkillArrow1/2, and any value other
                // than "state1" shows the second arrow.
                if (arrowShowState == STATE_1_NAME)
                {
					Utils.ActiveObject(specialArrow1, true);
					Utils.ActiveObject(specialArrow2, false);
				}
				else
				{
					Utils.ActiveObject(specialArrow1, false);
					Utils.ActiveObject(specialArrow2, true);
				}
			}
			else
			{
				Utils.ActiveObject(triggerEffect, false);
				Utils.ActiveObject(turnOk, false);
				Utils.ActiveObject(specialSkillEnable, false);
				Utils.ActiveObject(specialArrow1, false);
				Utils.ActiveObject(specialArrow2, false);
			}
		}

		/// <summary>
		/// 필살기 활성화  여부 확인
		/// </summary>
		/// <returns></returns>
		public bool IsEnableSpecialSkill()
		{
			// Always false until SwitchCharacter has set charControl.
			if( charControl != null && charControl.character.IsCanSpecSkill())
			{
				return true;
			}
			return false;
		}

		public void Init( BattleUIControl battleUI )
		{
			uiCamera = Utils.GetCameraUI();
		}

		void UpdateAngle( float z )
		{
			// The lever is never rotated here directly; DoUpdateAngle runs only from the
			// UpdateAngleRpc handler.
			networkView.RpcOtherMeNow( UpdateAngleRpc, BitConverter.GetBytes( (double)z ) );
		}

		void DoUpdateAngle( float param )
		{
			// Min/Max order the two angles so the clamp works on either side of AngleLeft: with
			// 180 and 103.5 the range is [103.5, 180], and with 180 and 257 it is [180, 257]; an
			// input of 90 becomes 103.5 in the first case.
			float maxAngle = Mathf.Min( AngleRight, AngleLeft );
			float minAngle = Mathf.Max( AngleRight, AngleLeft );

			float clampAngle = Mathf.Clamp( param, maxAngle, minAngle);
			Vector3 localEuler = triggerRoot.localEulerAngles;
			localEuler.z = clampAngle;
			triggerRoot.localEulerAngles = localEuler;
		}

		public void UpdateDrag( Vector2 curPosition )
		{
			if( _isAutoSpecialSkill == true || DisableTriggerUntilNextTurn == true )
			{
				return ;
			}

			if( IsMine() == true )
			{
				// The pivot is converted to screen space so it can be compared with pointer
				// positions, which are screen coordinates.
				Vector3 worldPosition = uiCamera.WorldToScreenPoint(triggerRoot.position);
				Vector2 center = new Vector2(worldPosition.x, worldPosition.y);
				if(startDragPosition.x == 0 && startDragPosition.y == 0)
				{
					startDragPosition = curPosition;
				}
				Vector2 aVec = startDragPosition - center;
				Vector2 bVec = curPosition - center;
				// Vector2.Angle is unsigned (0–180), so the z of the cross product supplies the
				// turn direction: a counter-clockwise sweep on screen becomes negative.
				float angle = Vector2.Angle(aVec, bVec);
				if(Vector3.Cross(aVec, bVec).z > 0)
				{
					angle = -angle;//0 ~ -180 ..............0 ~ 180
				}
				// For example, with rootAngle 180 a 30° clockwise sweep requests 150, and a 30°
				// counter-clockwise sweep requests 210, which DoUpdateAngle clamps to 180.
				UpdateAngle(this.rootAngle - angle);
			}
		}

		public bool IsMine()
		{
			if(charControl != null && charControl.Player != null && charControl.Player.IsMine)
			{
				return true;
			}
			return false;
		}

		void DoEndDrag()
		{
            if (_isAutoSpecialSkill == true)
			{
				return ;
			}

			// localEulerAngles.z is reported by Unity in 0–360, matching the ranges used for
			// AngleLeft and AngleRight.
			float curAngle = triggerRoot.localEulerAngles.z;

			startDragPosition = Vector2.zero;
			if( triggerStatus == TriggerStatus.Left )
			{
				// With AngleRight 103.5, a release at 110 is 6.5° away, inside MinAngle, so it
				// switches only if a special skill is available and a handler is attached;
				// otherwise the lever springs back to AngleLeft.
				if( Mathf.Abs( curAngle - AngleRight ) <= MinAngle )
				{
					if (IsEnableSpecialSkill() == true && OnActiveSpecialSkill != null )
					{
						ChangeTrigger(TriggerStatus.Right);
					}
					else
					{
						TweenTarget(AngleLeft, false);
					}
				}
				else
				{
					TweenTarget( AngleLeft, false );
				}
			}
			else
			{
				// Returning to Left needs no skill check; any release within 15° of AngleLeft
				// switches back.
				if( Mathf.Abs( curAngle - AngleLeft ) <= MinAngle )
				{
					ChangeTrigger( TriggerStatus.Left );
				}
				else
				{
					TweenTarget( AngleRight, false );
				}
			}

			// The sound is chosen 0.1 seconds later, so it reflects the status after any tween has
			// finished and any RPC switch has been applied.
			Run.After(0.1f,()=>
			{
				if(triggerStatus == TriggerStatus.Left)
				{
					soundTriggerSwitchOff.Play();
				}
				else
				{
					SoundManager._Instance.PlaySFX(SoundTypeEnum.MONSTER_SPECIAL_SKILL);
				}
			}).AddTo();
			
		}

		public void EndDrag()
		{
			// Only the owner of the current character broadcasts the release; other clients act on
			// it when the RPC arrives.
			if( IsMine() == true )
			{
				networkView.RpcOtherMeNow( EndDragRpc, new byte[0] );
			}
		}

		void ChangeTrigger( TriggerStatus status )
		{
			// Unity's overloaded equality reports destroyed components as null, so this skips
			// objects that were already destroyed.
			if(this == null)
			{
				return ;
			}
			int value = 0;
			if( status == TriggerStatus.Right )
			{
				value = 1;
			}

			if(networkView != null)
			{
				// The resulting ChangeTriggerRpc can still reject the change (wrong turn type,
				// other team, or a tween in progress).
				networkView.RpcOtherMeNow(ChangeTriggerRpc, BitConverter.GetBytes(value));
			}
		}

		public Action triggerButtonStop;

		void TweenTarget( float z, bool shake = false, float time = 0.1f )
		{
			isTweening = true;
			// rootAngle is set at the start so a drag begun during the tween measures from the
			// target angle.
			rootAngle = z;
			if( shake == true )
			{
				LeanTween.move( gameObject, Vector3.one * 0.1f, 0.2f ).setEase( LeanTweenType.punch ).setIgnoreTimeScale(true);
			}
			Vector3 targetLocalEuler = new Vector3( triggerRoot.localEulerAngles.x, triggerRoot.localEulerAngles.y, z );
			// setIgnoreTimeScale keeps the lever animating when time scale is zero; only on
			// completion is isTweening cleared and UpdateUI(true) run.
			LeanTween.rotateLocal( triggerRoot.gameObject, targetLocalEuler, time ).setIgnoreTimeScale(true).setOnComplete( () =>
			{
				isTweening = false;
				UpdateUI( true );
			} );
		}

		[Show]
		public void UpdateUI( bool onTweenFinish = false )
		{
			if( triggerStatus == TriggerStatus.Left )
			{
				Utils.ActiveObjects( leftObjects, true );
				Utils.ActiveObjects( rightObjects, false );

				this.Battle.battleUI.monsterPanel.SetRed( false );

				Utils.ActiveObject( specialArrowRoot, true );

                // Unlocking and restoring the character roulette happens only after a finished
                // tween, not on the immediate UpdateUI calls from Reset.
                if (charControl != null && onTweenFinish == true )
				{
					charControl.roulette.LockShow = false; // 우측 배틀룰렛 락 해제
					if ( this.Battle.model.IsShowInfo == true && Ref.Battle().DisableSpecialSkill == false )
					{
						charControl.roulette.ShowInfo( true ); // 우측 배틀룰렛 다시 보임. 보였던거면 돌아오게
					}
                    charControl.roulette.ActiveSpecialSkill( false ); // 우측 배틀룰렛 필살기 가능표시 끔
				}

				itemCanvas.anchoredPosition = itemCanvasPosition;
			}
			else
			{
				Utils.ActiveObjects( leftObjects, false );
				Utils.ActiveObjects( rightObjects, true );

				this.Battle.battleUI.monsterPanel.SetRed( true );

				Utils.ActiveObject( specialArrowRoot, false );

                if (charControl != null)
				{
					// Stores whether the character's info was visible, so the Left branch can show
					// it again only if it had been shown.
					this.Battle.model.IsShowInfo = charControl.roulette.IsShowInfo;
					if ( charControl.roulette.IsShowInfo == true && onTweenFinish == true )
					{
						charControl.roulette.ShowInfo( false ); // 우측 배틀룰렛 숨김. 보였던거면 다음에 돌아오게
					}
					charControl.roulette.LockShow = true; // 우측 배틀룰렛 락
					charControl.roulette.ActiveSpecialSkill( true ); // 우측 배틀룰렛 필살기 가능표시 시작
				}

				// Moves the item canvas far outside the visible area instead of deactivating it.
				itemCanvas.anchoredPosition = new Vector2( 0, -10000 );
			}

			// onUpdateTrigger is notified on every UpdateUI call, including the ones without a
			// tween.
			if( onUpdateTrigger != null )
			{
				onUpdateTrigger( triggerStatus );
			}
		}

		public Action onHide;
		public Transform roulettePosition;

		public void ResetTriggerStatus()
		{
			ChangeTriggerStatus(TriggerStatus.Left);
		}

		void ChangeTriggerStatus( TriggerStatus status )
		{
			// Requests arriving mid-tween are dropped, not queued.
			if( isTweening == true )
			{
				return;
			}

			// Setting the current status again does nothing, so no tween or shake is started.
			if ( triggerStatus != status )
			{
				triggerStatus = status;
				UpdateTrigger();
			}
		}

		public Action<TriggerStatus> onUpdateTrigger;

		public void UpdateTrigger()
		{
			switch ( triggerStatus )
			{
				case TriggerStatus.Left:
					{
						TweenTarget( AngleLeft, true );
					}
					break;
				case TriggerStatus.Right:
					{
						TweenTarget( AngleRight, true );
					}
					break;
			}
		}

		public Action triggerGoClick;

		[Show]
		public void OnGoClick()
		{
			if( _isAutoSpecialSkill == true )
			{
				return ; // 필살기 설정시 go 버튼 비활성
			}

            // The skill fires only through the ActiveSpecialSkillRpc handler.
            activeSpecialSkill();
        }

        void activeSpecialSkill()
        {
			networkView.RpcOtherMeNow(ActiveSpecialSkillRpc, new byte[0]);
		}

		public void ActiveSpecialSkill()
		{
			SoundManager._Instance.StopSFX(SoundTypeEnum.ROULETTE_START);
			SoundManager._Instance.PlaySFX(SoundTypeEnum.SPECIAL_SKILL_TAP);
			if (this.Battle != null)
			{
				this.Battle.battleUI.monsterPanel.SetRed(false);
			}

			if (OnActiveSpecialSkill != null)
			{
				OnActiveSpecialSkill();
			}

			// triggerGoClick is one-shot, cleared after it runs.
			if( triggerGoClick != null )
			{
				triggerGoClick();
				triggerGoClick = null;
			}
		}

		void Reset()
		{
			// Sets the state without a tween; the angle is sent through UpdateAngle, and unlike
			// ResetTrigger this also resets rootAngle for the next drag.
			triggerStatus = TriggerStatus.Left;
			rootAngle = AngleLeft;
			UpdateAngle( AngleLeft );
			UpdateUI();
		}

		public void ResetTrigger()
		{
			triggerStatus = TriggerStatus.Left;
			UpdateAngle(AngleLeft);
			UpdateUI();
		}

		public Run ShowRouletteBar( bool ishow, float delay = 0f, bool isMine = true, float time = 1f )
		{
			if( ishow == false )
			{
				// onHide runs immediately when hiding, before the delayed slide begins.
				ActionUtils.Exec( onHide );
			}

			return Run.After( delay, () =>
			{
				float x = 0f;
				Vector3 localPos = new Vector3( x, 0f, 0f );
				if( ishow == true )
				{
					// The shared panel moves under the mine or other container, and the
					// mines/others objects are toggled to match.
					panel.SetParent( isMine ? mine : other, false );
					if( mines != null )
					{
						GameUtil.ObjectsOn( mines, isMine );
					}
					if( other != null )
					{
						GameUtil.ObjectsOn( others, !isMine );
					}
				}
				else
				{
					localPos = new Vector3( x, hidePos.y, 0f );
				}

				Utils.AfterFrame( 1, () =>
				{
					SoundManager._Instance.PlaySFX( (ishow == true) ? SoundTypeEnum.DEVICE_ON : SoundTypeEnum.DEVICE_OFF );
				} );

				// Cancels any running tween on this object so a new show or hide does not fight an
				// earlier one.
				LeanTween.cancel(gameObject); // 기존 것 중단
				LeanTween.moveLocal( gameObject, localPos, time ).setEase(LeanTweenType.easeInOutSine);
			} ).AddTo();
		}

		public void SwitchEffect( bool isRight, Action callback )
		{
			MoveDown( () =>
			{
				// Passing save false switches sides without writing the preference; the bar is off
				// screen during the switch.
				DoSwitch( isRight, false );
				Run.After( 0.1f, () =>
				{
					MoveUp( callback );
				} );
			} );
		}

		public void MoveDown( Action callback )
		{
			float DOWN_TWEEN_TIME = 0.5f;
			LeanTween.moveLocal( gameObject, new Vector3( 0f, hidePos.y, 0f ), DOWN_TWEEN_TIME ).setEase( LeanTweenType.easeInOutSine ).setOnComplete( () =>
			 {
				ActionUtils.Exec( callback );
			} );
		}

		public void MoveUp( Action callback )
		{
			float UP_TWEEN_TIME = 0.5f;

            if (this.gameObject != null)
            {
				LeanTween.moveLocal(gameObject, Vector3.zero, UP_TWEEN_TIME).setEase(LeanTweenType.easeInOutSine).setOnComplete(() =>
				{
                    ActionUtils.Exec(callback);
                });
			}
		}

		public void SwitchCharacter( CharacterControl charControl )
		{
			this.charControl = charControl;

			// The MonsterPanelItem callbacks are wired only when that component is present; Reset
			// and ShowItems run either way.
			MonsterPanelItem pItem = charControl.GetComponent<MonsterPanelItem>();
			if (pItem != null)
			{
				pItem.onBuffEffect = Buff;
				pItem.onDebuffEffect = DeBuff;
				pItem.onHpUp = HpUpEffect;
				pItem.onEffectRemoveBadStatus = EffectRemoveBadStatus;
				// 디버프 없애기 텍스트
				pItem.onRemoveBadStatusTextEffect = RemoveBadStatusTextEffect;

				pItem.onUpdateTurnNumber = UpdateTurnNumber;
				// Shows the character's current turn number right away rather than waiting for the
				// next callback.
				UpdateTurnNumber((int)charControl.character.CurrentTurnNum);

				charControl.onEffectClockItem = EffectClockItem;
			}

			Reset();

			ShowItems(Battle.model, () =>
			{
				EventNotifier<TutorialEvent>.Inst.Notify("ON_ACTIVE_ITEM");
			});
		}

		public void ShowItems( Battle model, Action onShowItem )
		{
			itemCanvas.anchoredPosition = itemCanvasPosition;

			itemControl.CheckRouletteItems( model, onShowItem );
		}

		public void SelectItem( RouletteItemResult item)
		{
			itemControl.SelectItem(item);
		}

		private void RemoveBadStatusTextEffect()
		{
			removeBadStatusTextEffect.Enabled(0);//NGUI,UGUI 상관없이 영역에 나타나게 하기
		}

		private void Buff(BuffType param)
		{
			Utils.Buff(buffEffect, param);
		}

		private void DeBuff(BuffType param)
		{
			Utils.Debuff(deBuffEffect, param);
		}

		List<Run> runctrs = new List<Run>();

		public float RunCtr( List<TurnUI.Control> ctrs, Player player )
		{
			lstPlayer = player; // 전역 보관
			float totalTime = 0f; // 토탈 맥스타임 시간을 체크 해


			// Any bar moves still scheduled from an earlier call are aborted before new ones are
			// queued.
			runctrs.ForEach(RunUtils.AbortSafe);
			runctrs.Clear();
			foreach ( TurnUI.Control param in ctrs )
			{
				bool setUp = param.controlEnum == TurnUI.Control.ControlEnum.Up;
				runctrs.Add( ShowRouletteBar( setUp, totalTime + param.delay, param.isMine, param.time ) );
				// Delays accumulate: controls (delay 0.5, time 1) then (delay 0, time 1) start at
				// 0.5 and 1.5 seconds, and 2.5 is returned.
				totalTime += param.delay + param.time;
			}

			return totalTime;
		}

		public void OnStopUp()
		{
		}

		public void OnStopDown()
		{
		}

		public void OnGoUp()
		{
			Utils.ActiveObject(goNormal, true);
			Utils.ActiveObject(goDown, false);
		}

		public void OnGoDown()
		{
			Utils.ActiveObject(goNormal, false);
			Utils.ActiveObject(goDown, true);

			networkView.RpcOtherMeNow(ActiveSpecialSkillRpc, new byte[0]);
		}

		public void EnableStop(bool isEnable = true)
		{
			// goDisable is an overlay shown while stopping is disabled.
			goDisable.SetActive(!isEnable);
		}

		public GameObject turnOk;

		public void ResetGauge(Action onFinish)
		{
			var team = Battle.teams.TeamOf( Battle.Mine.team );

			float rouletteTime = 1;
			// Shown with isMine false, so the panel is placed under other.
			ShowRouletteBar(true, 0, false, rouletteTime);

			Run.After(rouletteTime, () => 
			{
				if( gaugeResetSound != null )
				{
					gaugeResetSound.Play();
				}

				// For example, if ResetGauges returns 2, the bar hides at 3.5 seconds and onFinish
				// runs at 4.5 seconds.
				var maxtime = team.coopPower.ResetGauges() + 0.5f; // 0.5초 여유 
				Run.After( maxtime, () => 
				{
					ShowRouletteBar(false, 0, false, rouletteTime);
					Run.After(rouletteTime, onFinish).AddTo();
				} ).AddTo();
			} ).AddTo();
		}

        #region 룰렛 슬라이더 필살기 및 발동 이펙트 

        public GameObject hpUpObject;
		public TextMeshProUGUI hpUpNumber;
		public AttachSound gaugeResetSound;

		public GameObject effectRemoveBadStatus;

		public AttachSound soundTriggerSwitchOff;

		public RectTransform feverStars;

		public AttachPrefab removeBadStatusTextEffect; // 디버프 없애기 텍스트

		private void HpUpEffect(string text)
        {
			Utils.ActiveEffect(hpUpObject, 2);
		}

		private void EffectRemoveBadStatus()
		{
			Utils.ActiveEffect(effectRemoveBadStatus, 2);
		}

		string arrowShowState = "state1";
        public void ActiveSpecialSkillArrow2()
        {
			arrowShowState = "state2";
		}

		public void ActiveSpecialSkillArrow1()
        {
			arrowShowState = "state1";
        }

		#endregion

		public void HideItem()
        {
            itemControl.Show(false);
        }

        public CylefenSprireNumText turnNumber;

        void UpdateTurnNumber(int num)
        {
            // Zero or negative turn numbers clear the text.
            if (num > 0)
            {
				turnNumber.Text = num.ToString();
			}
			else
            {
				turnNumber.Text = string.Empty;
            }
        }

		public AttachPrefab effectItemClock;

		[ContextMenu("Clock effect")]
		void EffectClockItem()
        {
			effectItemClock.Enabled(0);
        }

		//Sound Right True, left False;
		public void DoSwitch( bool iright, bool save = true)
		{
			if (iright == false)
			{
				// The left-handed layout puts the right position at 257, on the other side of
				// AngleLeft (180), which DoUpdateAngle's clamp accepts because it orders the two
				// angles.
				AngleRight = 257;
			}
			else
			{
				AngleRight = 103.5f; 
			}

			if (save)
			{
				SaveLeftRight(iright);
			}

			// Includes inactive Switcher children, so hidden parts of the UI are switched too.
			var switchs = Battle.battleUI.GetComponentsInChildren<Switcher>( true );
			for ( int i = 0; i < switchs.Length; ++i )
			{
				switchs[ i ].DoSwitch( iright );
			}

			// Waits one frame before tweening the lever to the new angle for its current status.
			StartCoroutine( DelayUpdateTrigger() );

			if ( OnSwitch != null )
			{
				OnSwitch( iright );
			}
		}

		public void SaveLeftRight( bool iright )
		{
			ThreadUtil.ForceRun(() =>
			{
				var pref = SF.Get<UserPreferenceService>();
				pref.SetBool(ConstStr.KeyIsRight, iright, null);
			}, null );
		}

		IEnumerator DelayUpdateTrigger()
		{
			yield return null;
			UpdateTrigger();
		}

		public bool IsRight()
		{
			// Derived from the sign of mine's x scale, not from AngleRight.
			return mine.localScale.x > 0;
		}

        #region 캐릭터 교체, 이동

        public System.Action<bool> OnSwitch { get; set; }

		public Transform buttonCanvas;
		public UnityEngine.UI.GraphicRaycaster triggerRaycast;

		public TouchHandler btnStopHandler;

		public Transform stopButton;

		public void TriggerRaycast(bool enable)
		{
			triggerRaycast.enabled = enable;
		}

		#endregion

		#region 다음 스킬 강조 표시

		public Material skillInfoMat;
		public Image blinkImage;
		Run runBlink;

		[ContextMenu("blink")]
		public void BlinkSkill()
		{
			runBlink.AbortSafe();
			Utils.ActiveObject(blinkImage.gameObject, true);

			// Each frame copies the image's colour into the material's _Color until StopBlink or
			// another BlinkSkill aborts the run.
			runBlink = Run.EachFrame(() =>
			{
				skillInfoMat.SetColor("_Color", blinkImage.color);
			}).AddTo();
		}

		[ContextMenu("stop blink")]
		public void StopBlink()
        {
			runBlink.AbortSafe();
			// Stopping restores opaque black on the material and hides the blink image.
			skillInfoMat.SetColor("_Color", new Color(0f, 0f, 0f, 1f));
			Utils.ActiveObject(blinkImage.gameObject, false);
		}

		#endregion
		
		#region Tutorial
		public Image dragImage;
		#endregion
		

		public GameObject textFullGaugePvP;


		#region MASK 
		//룰렛 마스크 이미지 변경하기
		public SpriteRenderer mask6Roulette;

		public void OnSpriteLoaded(SpriteRenderer Target, Sprite sprite)
		{
			// A null target is ignored; the colour is reset to white so the sprite is shown
			// untinted.
			if (Target != null)
			{
				Target.color = Color.white;
				Target.sprite = sprite;
			}
		}

		#endregion
	}
}
