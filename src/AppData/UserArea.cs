/*
 * Holds one player's progress record for an area (status, dates, activation, play counter) and
 * round-trips it through a dictionary and MiniJSON text, with ParseObject as the single parse
 * path. Nearly every other member is computed on demand from the MasterArea looked up by Id and
 * from the area's user stages, mixing schedule windows, day-of-week limits and campaign records
 * into remaining-time values and display strings. Several getters also write state:
 * CurrentPlayTime resets the counter at period boundaries, RemainMinutes can deactivate the area,
 * and badge, rank, frame and description getters fill companion properties that are only valid
 * after those getters run. ResetRef drops the cached master area and stage list so they reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static CommonObj;

namespace AppData
{
	public class UserArea : BaseModel, JsonSerializer, UserModel
	{
		/// <summary>
		/// Lock cache: null means not yet computed. Only a false result sticks; a null or true
		/// value makes IsLocked recheck every stage on each read.
		/// </summary>
		private bool? _isLocked = null;
		/// <summary>
		/// Filled lazily by the MasterArea getter, replaced by its setter and cleared by ResetRef.
		/// </summary>
		private MasterArea _masterArea;
		/// <summary>
		/// Built by UserStageList and rebuilt whenever it is null or empty.
		/// </summary>
		private List<UserStage> _userStageList;
		/// <summary>
		/// Parallel to the list returned by DescriptionCampaign: entry i is the time text for label
		/// i. That getter replaces this list on every read.
		/// </summary>
		public List<string> DescriptionTime = new List<string>();

		public UserArea ()
		{

		}

		#region Database Properties
		// key
		public QuestStatusTypeEnum StatusType { get; internal set; }

		public long CompletedDate { get; internal set; }

		/// <summary>
		/// ExistTime divides now minus this value by 60000 to get minutes. EndDate also uses it as
		/// the base for SPECIAL areas, where 0 means not started.
		/// </summary>
		public long StartDate { get; internal set; }

		public bool IsActived { get; internal set; }

		public bool IsLocked { 
			get {
				// Enumerable.All is true on an empty sequence, so an area with no stages reads as
				// locked.
				if (_isLocked == null || _isLocked == true) {
					_isLocked = (UserStageList.All (s => SF.Get<MissionService> ().IsLockStage (s)));
				}
				return _isLocked.Value;
			}
		}

		public bool IsLocalPush { get; internal set; }

		/// <summary>
		/// Read through CurrentPlayTime, which may zero it first when a reset period has passed.
		/// </summary>
		private int PlayTimes { get; set; }

		/// <summary>
		/// Start of the reset period the counter belongs to. A newer period start than this value
		/// means the counter is stale.
		/// </summary>
		public long StartSessionDate { get; set; }
		#endregion

		#region implement GetId from UserModel
		public string GetId ()
		{
			return Id;
		}
		#endregion

		#region implement Serialize from JsonSerializer
		public string Serialize ()
		{
			return MiniJSON.Json.Serialize (ToDict ());
		}

		public void setID(string Id)
		{
			this.Id = Id;
		}

		/// <summary>
		/// Returns data as a dictionary that can be used in serialization routines
		/// </summary>
		/// <returns>Area data as a dictionary.</returns>
		public Dictionary<string, object> ToDict ()
		{
			// The base fields come first; Dictionary.Add throws if the base dictionary already
			// holds any of the keys added below.
			Dictionary<string, object> data = GetDefaultDict ();
			data.Add ("id", Id);
			// Stored as the enum value; ParseObject reads it back as a string through
			// ParseEnumDefault.
			data.Add ("status_type", StatusType);
			data.Add ("start_date", StartDate);
			data.Add ("completed_date", CompletedDate);
			data.Add ("is_actived", IsActived);
			data.Add ("is_local_push", IsLocalPush);
			data.Add ("play_times", PlayTimes);
			data.Add ("start_session_date", StartSessionDate);
			return data;
		}
		#endregion

		#region implement Deserialize from JsonSerializer
		public void Deserialize (Dictionary<string, object> dict)
		{
			// ParseObject ignores a null dictionary, leaving the fields unchanged.
			ParseObject(dict);
		}

		/// <summary>
		/// Sets the value of an area object based on a JSON string.
		/// </summary>
		/// <param name="json">JSON.</param>
		public void Deserialize (string json)
		{
			// The as-cast yields null when the JSON root is not an object, so the fields are left
			// unchanged.
			var data = MiniJSON.Json.Deserialize (json) as Dictionary<string, object>;
			if (data != null)
				ParseObject(data);
		}

		private void ParseObject (Dictionary<string, object> data)
		{
			if (data != null) {
				// Base-class fields are parsed before this class's own keys.
				ParseDefaultData (data);

				Id = JsonParser.GetString (data, "id", string.Empty);
				StatusType = JsonParser.ParseEnumDefault<QuestStatusTypeEnum> (JsonParser.GetString (data, "status_type", string.Empty));
				StartDate = JsonParser.GetLong (data, "start_date", 0);
				CompletedDate = JsonParser.GetLong (data, "completed_date", 0);
				// Missing flags default to true, while missing dates and counters default to 0.
				IsActived = JsonParser.GetBool (data, "is_actived", true);
				IsLocalPush = JsonParser.GetBool (data, "is_local_push", true);
				PlayTimes = JsonParser.GetInt (data, "play_times", 0);
				StartSessionDate = JsonParser.GetLong (data, "start_session_date", 0);
			}
		}
		#endregion

		#region Methods

		public bool LockMonpassAndExistLock{
			get{
				// True only when the master area sets IsLockMonpass and at least one stage is not
				// locked.
				if(MasterArea != null && MasterArea.IsLockMonpass && IsLocked == false){
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Gets the play time.
		/// </summary>
		public int CurrentPlayTime {
			get {
				var masterArea = this.MasterArea;
				// Only material/guerrilla areas with a finite reset period are rolled over. For
				// DAILY, if StartSessionDate is yesterday's midnight, today's begin timestamp is
				// greater, so the counter becomes 0 and the session date moves to today.
				if (masterArea.IsMaterialOrGuerrilaArea && masterArea.ResetType != LimitBuyTypeEnum.INFINITY) {
					switch (masterArea.ResetType) {
					case LimitBuyTypeEnum.DAILY:
						var beginDayTimestamp = TimeHelper.BeginDayTimeStamp ();
						if (beginDayTimestamp > this.StartSessionDate) {
							this.PlayTimes = 0;
							this.StartSessionDate = beginDayTimestamp;
						}
						break;
					case LimitBuyTypeEnum.WEEKLY:
						var beginWeekTimestamp = TimeHelper.BeginWeekTimeStamp (0);
						if (beginWeekTimestamp > this.StartSessionDate) {
							this.PlayTimes = 0;
							this.StartSessionDate = beginWeekTimestamp;
						}
						break;
					case LimitBuyTypeEnum.MONTHLY:
						var beginMonthTimestamp = TimeHelper.BeginMonthTimeStamp (0);
						if (beginMonthTimestamp > this.StartSessionDate) {
							this.PlayTimes = 0;
							this.StartSessionDate = beginMonthTimestamp;
						}
						break;
					}
					return this.PlayTimes;
				} else {
					// Other area types return the stored counter untouched.
					return this.PlayTimes;
				}
			}
		}

		/// <summary>
		/// Increases the play time.
		/// </summary>
		public void IncreasePlayTime ()
		{
			if (this.MasterArea.IsMaterialOrGuerrilaArea && this.MasterArea.ResetType != LimitBuyTypeEnum.INFINITY) {
				// Reading CurrentPlayTime first applies any pending period reset before the
				// increment. The result is capped at LimitPlayTimes, e.g. a limit of 3 with a
				// counter of 3 stays 3. Other area types are not counted.
				this.PlayTimes = Math.Min ((CurrentPlayTime + 1), this.MasterArea.LimitPlayTimes);
			}
		}

		public bool IsInitArea {
			get {
				// True when Id equals any of the five special-event constants.
				return (Id == GameDefine.SPECIAL_EVENT_MONSTER_1 || Id == GameDefine.SPECIAL_EVENT_MONSTER_2 || Id == GameDefine.SPECIAL_EVENT_MONSTER_3 || Id == GameDefine.SPECIAL_EVENT_MONSTER_4 || Id == GameDefine.SPECIAL_EVENT_MONSTER_5);
			}
		}

		public long EndDate {
			get {
				long endDate = 0;
				// EVENT/MATERIAL take the end of the current schedule (0 if none). SPECIAL adds
				// Duration whole days to StartDate once started, e.g. Duration 3 gives StartDate +
				// 3 * MILISECOND_IN_DAY. Every other case returns 0.
				if (this.MasterArea.AreaType == AreaTypeEnum.EVENT || this.MasterArea.AreaType == AreaTypeEnum.MATERIAL) {
					endDate = GetCurrentSchedule.Value;
				} else if (this.MasterArea.AreaType == AreaTypeEnum.SPECIAL && StartDate != 0) {
					endDate = StartDate + this.MasterArea.Duration * TimeHelper.MILISECOND_IN_DAY;
				}
				return endDate;
			}
		}

		public KeyValuePair<long,long> GetNearestExpireSchedule {
			get {
				if (this.MasterArea.AreaType == AreaTypeEnum.EVENT || this.MasterArea.AreaType == AreaTypeEnum.MATERIAL) {
					var currentTime = TimeHelper.CurrentTimeStamp ();
					// Keeps windows that have already ended and takes the one with the latest end,
					// i.e. the most recently finished window.
					var info = this.MasterArea.DateList
						.Where (s => s.EndDate < @currentTime)
						.OrderByDescending (s => s.EndDate)
						.FirstOrDefault ();
					if (info != null) {
						return new KeyValuePair<long,long> (info.StartDate, info.EndDate);
					}
				}
				// A default (0, 0) pair means none; callers detect this by comparing with new
				// KeyValuePair.
				return new KeyValuePair<long, long> ();
			}
		}

		public KeyValuePair<long, long> GetNearestFutureSchedule {
			get {
				if (this.MasterArea.AreaType == AreaTypeEnum.EVENT || this.MasterArea.AreaType == AreaTypeEnum.MATERIAL) {
					var currentTime = TimeHelper.CurrentTimeStamp ();
					var info = this.MasterArea.DateList
						.Where (s => s.StartDate > @currentTime && TimeHelper.DurationInDays (s.StartDate, currentTime) <= 3)
						.OrderBy (s => s.StartDate)
						.FirstOrDefault ();
					if (info != null) {
						return new KeyValuePair<long,long> (info.StartDate, info.EndDate);
					}
				}
				return new KeyValuePair<long, long> ();
			}
		}


		public KeyValuePair<long, long> GetCurrentSchedule{
			get{
				KeyValuePair<long, long> info;
				info = new KeyValuePair<long, long>();
				// The pair stays (0, 0) unless the area is EVENT/MATERIAL and now falls inside the
				// master area's overall range and allowed weekdays.
				if (this.MasterArea.AreaType == AreaTypeEnum.EVENT || this.MasterArea.AreaType == AreaTypeEnum.MATERIAL) {
					if (TimeHelper.InDate (this.MasterArea.StartDate, this.MasterArea.EndDate, this.MasterArea.DayOfWeekTypeList)) {
						ItemDateTime currentDate = null;
						var lstDate = this.MasterArea.DateList;
						// Takes the first window in DateList order that contains now, not the best
						// match.
						for(int i = 0; i < lstDate.Count; i++){
							if(TimeHelper.InDate(lstDate[i].StartDate, lstDate[i].EndDate, this.MasterArea.DayOfWeekTypeList)){
								currentDate = lstDate[i];
								break;
							}
						}
						if (currentDate != null) {
							info = new KeyValuePair<long, long> (currentDate.StartDate, currentDate.EndDate);
						}
						// This runs even when no window matched. EndEventDayOfWeek(0, ...) can
						// still return a nonzero end, so the result can be (0, end).
						info = new KeyValuePair<long, long>(info.Key, EndEventDayOfWeek(info.Value, this.MasterArea.DayOfWeekTypeList));
					}
				}
				return info;
			}
		}

		/// <summary>
		/// Turns an end timestamp into the earlier of that end and the end of the current run of
		/// allowed weekdays. It is used by GetCurrentSchedule.
		/// </summary>
		private long EndEventDayOfWeek(long endDate, List<DayOfWeekTypeEnum> lstDay)
		{
			long currentTimestamp = TimeHelper.CurrentTimeStamp ();
			DayOfWeekTypeEnum dayOfWeek = TimeHelper.DayOfWeek ();
			int numDay = 0;
			// With no weekday restriction (null, empty or all seven days), the end is returned
			// unchanged, including 0.
			if (lstDay == null || lstDay.Count == 0 || lstDay.Count == 7) {
				if (endDate == 0) {
					return 0;
				} else {
					return endDate;
				}
			}
			// Counts today plus each following allowed day. For Mon–Wed with today Monday, numDay
			// reaches 3 at Thursday, and the decrement leaves 2 further days. If today is not
			// allowed, the loop never runs and numDay ends at -1.
			while (TimeHelper.InDayOfWeek (lstDay, dayOfWeek)) {
				numDay++;
				// Steps from today's weekday by numDay, wrapping with modulo 7.
				dayOfWeek = (DayOfWeekTypeEnum)(((int)TimeHelper.DayOfWeek () + numDay) % 7);
			}
			numDay--;
			if (endDate == 0) {
				// With no fixed end, the run ends numDay days after the end of today.
				return TimeHelper.TimeToEndDay () + (long)numDay * TimeHelper.MILISECOND_IN_DAY;
			} else {
				var duration = TimeHelper.DurationInDays (currentTimestamp, endDate);
				double durationInDays;
				if (duration > 1) {
					// When the fixed end is over a day away and the allowed run is shorter, the
					// run wins. Example: end 5 days away, numDay 2, a quarter of today left gives
					// 2.25 days.
					durationInDays = numDay < duration ? (TimeHelper.DurationInDays (currentTimestamp, TimeHelper.TimeToEndDay ())+ numDay) : duration;
				} else {
					durationInDays = duration;
				}
				// Converts the day count back to an absolute timestamp from now.
				return (long)(currentTimestamp + durationInDays * TimeHelper.MILISECOND_IN_DAY);
			}
		}

		/// <summary>
		/// Returns, per campaign type, the longest remaining duration in milliseconds among
		/// campaigns running at currentTime (0 means now) that list this area's Id. The
		/// SortedDictionary orders keys by enum value, so Description's first entry is the lowest
		/// type.
		/// </summary>
		public SortedDictionary<CampaignTypeEnum, long> GetCampaignList(long currentTime = 0)
		{
			if (currentTime == 0) {
				currentTime = TimeHelper.CurrentTimeStamp ();
			}
			var lstReturn = new SortedDictionary<CampaignTypeEnum, long> ();
			// Loads every campaign record on each call and filters in memory.
			var lstTask = CRUDFactory.GetCRUDByModel<MasterAreaCampaign> ().GetListAll ()
				.Where (s=> TimeHelper.InDate(s.StartDate, s.EndDate, s.DayOfWeekTypeList, currentTime)
					&& s.AreaList.Select(l => l.Id).Contains(Id));
			// TimeToEndDay is used as a timestamp throughout, so this is the time left today
			// relative to currentTime.
			var tillEndDurationInMilisecond = TimeHelper.TimeToEndDay () - currentTime;
			var toDateTime = GetCurrentSchedule;
			// When the current schedule has no start or end, the master area's overall dates stand
			// in.
			var startDate = toDateTime.Key == 0 ? this.MasterArea.StartDate : toDateTime.Key;
			var endDate = toDateTime.Value == 0 ? this.MasterArea.EndDate : toDateTime.Value;

			var dateTimeInDate = new KeyValuePair<long, long> (startDate, endDate);
			foreach (var task in lstTask) {
				long duration = 0;
				var endDuration = task.EndDate;

				// Clamps the campaign end to the area end when the campaign has none or the area
				// ends sooner, e.g. campaign day 10 and area day 8 gives day 8.
				if (!dateTimeInDate.Equals (new KeyValuePair<long,long>()) && dateTimeInDate.Value != 0) {
					if (endDuration == 0 || dateTimeInDate.Value < endDuration) {
						endDuration = dateTimeInDate.Value;
					}
				}
				// Takes the weekday path when the campaign, or an EVENT/MATERIAL area, is limited
				// to some but not all weekdays.
				if ((task.DayOfWeekTypeList != null && task.DayOfWeekTypeList.Count != 7 && task.DayOfWeekTypeList.Count != 0)
				    || ((this.MasterArea.AreaType == AreaTypeEnum.EVENT || this.MasterArea.AreaType == AreaTypeEnum.MATERIAL) && this.MasterArea.DayOfWeekTypeList != null
				     && this.MasterArea.DayOfWeekTypeList.Count != 7 && this.MasterArea.DayOfWeekTypeList.Count != 0)) {
					var numDay = 0;
					var dayOfWeek = TimeHelper.DayOfWeek ();
					// Counts consecutive days from today on which the campaign runs. For
					// EVENT/MATERIAL areas the area must also be open that day. The decrement
					// below excludes today, as in EndEventDayOfWeek.
					while (TimeHelper.InDayOfWeek (task.DayOfWeekTypeList, dayOfWeek)) {
						if (this.MasterArea.AreaType == AreaTypeEnum.EVENT || this.MasterArea.AreaType == AreaTypeEnum.MATERIAL) {
							if(!TimeHelper.InDayOfWeek(this.MasterArea.DayOfWeekTypeList, dayOfWeek)){
								break;
							}
						}
						numDay++;
						dayOfWeek = (DayOfWeekTypeEnum)(((int)TimeHelper.DayOfWeek () + numDay) % 7);
					}
					numDay--;
					if (endDuration == 0) {
						// With no end, 3 hours left today and numDay 1 gives one day plus 3 hours.
						duration = (long)numDay * TimeHelper.MILISECOND_IN_DAY + tillEndDurationInMilisecond;
					} else {
						var totalDays = TimeHelper.DurationInDays (currentTime, endDuration);
						// Same capping rule as EndEventDayOfWeek, but the result stays a duration
						// rather than a timestamp.
						var durationInDays = numDay < totalDays ? (TimeHelper.DurationInDays (currentTime, TimeHelper.TimeToEndDay ()) + numDay) : totalDays;
						duration = (long)(durationInDays * TimeHelper.MILISECOND_IN_DAY);
					}
				} else if(endDuration!=0){
					// Without a weekday limit, the duration is the plain time to the clamped end.
					// With no end at all it stays 0.
					duration = endDuration - currentTime;
				}
				// Several campaigns of the same type collapse to the one lasting longest.
				if (lstReturn.ContainsKey (task.CampaignType)) {
					if (lstReturn [task.CampaignType] < duration) {
						lstReturn [task.CampaignType] = duration;
					}
				} else {
					lstReturn.Add (task.CampaignType, duration);
				}
			}
			return lstReturn;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Looked up by Id on first read. A null lookup is not cached, so later reads retry.
		/// </summary>
		public virtual MasterArea MasterArea {
			get {
				if (_masterArea == null) {
					_masterArea = CRUDFactory.GetCRUDByModel<MasterArea> ().FindById (Id);
				}
				return _masterArea;
			}
			set {
				_masterArea = value;
			}
		}

		public List<UserStage> UserStageList {
			get {
				// For each stage id of the master area, the user stage is fetched. When it is
				// missing, ActiveStage is called with this area's Id and the stage id, and its
				// result is added.
				if (_userStageList == null || _userStageList.Count == 0) {
					List<string> stageIdList = this.MasterArea.StageList.Select (s => s.Id).ToList ();
					_userStageList = new List<UserStage> ();
					var stageService = SF.Get<StageService> ();
					foreach (string stageId in stageIdList) {
						var stage = stageService.FindById (stageId, true);
						if (stage == null) {
							stage = stageService.ActiveStage (Id, stageId);
						}
						_userStageList.Add (stage);
					}
				}
				return _userStageList;
			}
		}

        public int RemainMinutes
        {
            get
            {
                if(this.MasterArea.AreaType == AreaTypeEnum.TICKET)
                {
                    // Here Duration is compared with elapsed minutes, e.g. Duration 60 and started
                    // 45 minutes ago gives 15.
                    int remainMinutes = (int)(this.MasterArea.Duration - this.ExistTime);
                    // Side effect: once time is up with no tickets left and the area still active,
                    // reading this property deactivates the area through AreaService.
                    if (remainMinutes <= 0 && this.RemainTicket == 0 && this.IsActived == true)
                    {
                        SF.Get<AreaService>().ActiveArea(this.Id, false);
                    }
                    return remainMinutes < 0 ? 0 : remainMinutes;
                }
                return 0;
            }
        }

		/// <summary>
		/// Goes through RemainMinutes, so it carries the same deactivation side effect.
		/// </summary>
		public bool IsActiveTicketArea
        {
            get
            {
				if (this.RemainMinutes > 0){
					return true;
				}
				return false;
			}
		}

        public long ExistTime
        {
            get
            {
                // Integer division truncates to whole minutes.
                return (TimeHelper.CurrentTimeStamp() - this.StartDate) / 60000;
            }
        }

        public int RemainTicket
        {
            get
            {
                // The ticket record is looked up on every read. A missing record counts as zero
                // tickets.
                UserQuestTicket ticket = CRUDFactory.GetCRUDByModel<UserQuestTicket>().FindById(this.MasterArea.TicketId);
                return ticket==null ? 0 : ticket.Quantity;
            }
        }

        public string TicketName
        {
            get
            {
                UserQuestTicket ticket = CRUDFactory.GetCRUDByModel<UserQuestTicket>().FindById(this.MasterArea.TicketId);
				return ticket==null ? string.Empty : ticket.Title;
            }
        }

        public string AreaName
        {
            get
            {
				if (this.MasterArea != null) {
					return this.MasterArea.Title;
				}
                return string.Empty;
            }
        }

        public string RemainTime
        {
            get
            {
                // Formats EndDate, so the result depends on the area type rules in EndDate.
                return TimeHelper.RemainTimeFull(this.EndDate);
            }
        }

        public string ImageId
        {
            get
            {
                if (this.MasterArea != null)
                {
                    return this.MasterArea.ImageId;
                }
                return string.Empty;
            }
        }

        public bool isMulti
        {
            get
            {
                if(this.MasterArea != null)
                {
                    return this.MasterArea.LimitType == LimitType.MULTI;
                }
                return false;
            }
        }

        public bool isHaveDropMonster
        {
            get
            {
                if(this.MasterArea != null)
                {
					// A drop exists only when the id is neither empty nor the literal "0".
					return this.MasterArea.DropMonsterId != "0" && !string.IsNullOrEmpty(this.MasterArea.DropMonsterId) ? true : false;
                }
                return false;
            }
        }

		public UserMonster MasterMonster
		{
			get
			{
				var monsterService = SF.Get<MonsterService>();
				// Builds a fresh display monster from the master area's monster id on every read.
				return monsterService.NewMonsterToShowDetail(this.MasterArea.MasterMonster.Id);
			}
		}

        public MasterMonster DropMonster
        {
            get
            {
				if (this.MasterArea != null) {
					return this.MasterArea.MasterMonster;
				}
				return null;
            }
        }

        public string DropMonsterTitle
        {
            get
            {
                string strTitle = string.Empty;
                if(DropMonster != null)
                {
                    // The integer value of RarityType, a space, then the title.
                    strTitle = (int)DropMonster.RarityType + " " + DropMonster.Title;
                }
                return strTitle;
            }
        }

        public bool IsHaveCampain
        {
            get
            {
                // True when at least one matching campaign is running now.
                return GetCampaignList (TimeHelper.CurrentTimeStamp ()).Any ();
            }
        }

		public string RemainCampaignTime
        {
            get
            {
				if (this.IsHaveCampain)
                {
                    // Always counts down to the end of today, whatever the campaigns' own
                    // durations.
                    return TimeHelper.RemainTimeFull(TimeHelper.TimeToEndDay());
                }
                return string.Empty;
            }
        }

		public string DateTimeForFuture
		{
			get
			{

				var startDate = 0L;
				var endDate = 0L;
				// Prefers the nearest upcoming window and falls back to the master area's overall
				// range. Both GetNearestFutureSchedule reads below recompute the query.
				var timeDate = GetNearestFutureSchedule;
				if (!timeDate.Equals (new KeyValuePair<long,long>())) {
					startDate = GetNearestFutureSchedule.Key;
					endDate = GetNearestFutureSchedule.Value;
				}else{
					startDate = this.MasterArea.StartDate;
					endDate = this.MasterArea.EndDate;
				}
				var startDateString = TimeHelper.TimeSpanToFullDateTime(startDate);
				// A zero start gives an empty string.
				if(startDate != 0){ 
					var endDateString = TimeHelper.TimeSpanToFullDateTime(endDate);
					// When the first five characters of both formatted dates match, the first six
					// characters are cut from the end date before joining.
					if(startDateString.Substring(0, 5) == endDateString.Substring(0, 5)){
						endDateString = endDateString.Substring(6, endDateString.Length - 6);
					}
					return startDateString + "～" + endDateString; ;
				} else {
					return string.Empty;
				}
			}
		}
        
		public string DateTimeSchedule
		{
			get
			{
				
				var startDate = 0L;
				var endDate = 0L;
				// Same formatting as DateTimeForFuture, but based on the most recently ended
				// window.
				var timeDate = GetNearestExpireSchedule;
				if (!timeDate.Equals (new KeyValuePair<long,long>())) {
					startDate = GetNearestExpireSchedule.Key;
					endDate = GetNearestExpireSchedule.Value;
				}else{
					startDate = this.MasterArea.StartDate;
					endDate = this.MasterArea.EndDate;
				}
				var startDateString = TimeHelper.TimeSpanToFullDateTime(startDate);
				if(startDate != 0){ 
					var endDateString = TimeHelper.TimeSpanToFullDateTime(endDate);
					if(startDateString.Substring(0, 5) == endDateString.Substring(0, 5)){
						endDateString = endDateString.Substring(6, endDateString.Length - 6);
					}
					return startDateString + "～" + endDateString; ;
                }else
                {
					return string.Empty;
                }
			}
		}

		public string DateTimeCurrentList
		{
			get
			{

				var currentStartDate = 0L;
				var currentEndDate = 0L;
				// Same formatting again, based on the window containing now, with the master
				// area's dates as fallback.
				var timeDate = GetCurrentSchedule;
				if (!timeDate.Equals (new KeyValuePair<long,long>())) {
					currentStartDate = GetCurrentSchedule.Key;
					currentEndDate = GetCurrentSchedule.Value;
				}else{
					currentStartDate = this.MasterArea.StartDate;
					currentEndDate = this.MasterArea.EndDate;
				}
				var startDateString = TimeHelper.TimeSpanToFullDateTime(currentStartDate);
				if(currentStartDate != 0){ 
					var endDateString = TimeHelper.TimeSpanToFullDateTime(currentEndDate);
					if(startDateString.Substring(0, 5) == endDateString.Substring(0, 5)){
						endDateString = endDateString.Substring(6, endDateString.Length - 6);
					}
					return startDateString + "～" + endDateString; ;
				}else
				{
					return string.Empty;
				}
			}
		}

        public AttributeTypeEnum AreaAttribute
        {
            get
            {
                // TREE is returned when there is no master area.
                var attributeType = AttributeTypeEnum.TREE;
				if (this.MasterArea != null) {
					attributeType = this.MasterArea.AttributeType;
				}
                return attributeType;
            }
        }
            
        public string Description
        {
            get
            {
				var description = string.Empty;
                // A running campaign wins, using the lowest campaign type. Otherwise non-NORMAL
                // areas show the master description. A NORMAL area with no campaign gives an empty
                // string.
                var campaign = GetCampaignList (0);
				if (campaign.Any ()) {
					switch (campaign.FirstOrDefault ().Key) {
					case CampaignTypeEnum.HALF_STAMINA_COST:
						description = GameDefine.HAFT_STAMINA;
						break;
					case CampaignTypeEnum.DOUBLE_GOLD:
						description = GameDefine.DOUBLE_GOLD;
						break;
					case CampaignTypeEnum.DOUBLE_DROP_RATE:
						description = GameDefine.DOUBLE_DROP;
						break;
					case CampaignTypeEnum.DOUBLE_EXP:
						description = GameDefine.DOUBLE_EXP;
						break;
					default:
						description = string.Empty;
						break;
					}
				} else if (this.MasterArea != null && this.MasterArea.AreaType != AreaTypeEnum.NORMAL) {
					description = this.MasterArea.Description;
				}
				return description;
            }
        }
        
		public MasterGuerrillaQuest GuerrillaQuest
        {
            get
            {
                MasterGuerrillaQuest guerrillaQuest = new MasterGuerrillaQuest();
                CRUD<MasterGuerrillaQuest> masterGuerrillaQuestCrud = CRUDFactory.GetCRUDByModel<MasterGuerrillaQuest>();
				UserInfo userInfo = CRUDFactory.GetCRUDByModel<UserInfo>().FindOne();
				// Picks the first guerrilla quest for this area whose group the user belongs to,
				// or null. The instance created above is discarded.
				guerrillaQuest = masterGuerrillaQuestCrud.GetListAll().FirstOrDefault(g => g.AreaId == this.MasterArea.Id && userInfo.GroupTypeList.Contains(g.GroupType));
                return guerrillaQuest;
            }
        }

        public string RemainTimeForBinding
        {
            get
            {
				var remainTime = string.Empty;
				if (this.MasterArea != null) {
					// Priority is campaign, then the rule for the area type. Each branch wraps its
					// value in REMAIN_TIME or REMAIN_TICKET.
					if (this.IsHaveCampain) {
						remainTime = string.Format (GameDefine.REMAIN_TIME, this.RemainCampaignTime);
					} else {
						if (this.MasterArea.AreaType == AreaTypeEnum.EVENT || this.MasterArea.AreaType == AreaTypeEnum.MATERIAL) {
							var currentStartDate = 0L;
							var currentEndDate = 0L;
							var timeDate = GetCurrentSchedule;
							if (!timeDate.Equals (new KeyValuePair<long,long> ())) {
								currentStartDate = GetCurrentSchedule.Key;
								currentEndDate = GetCurrentSchedule.Value;
							} else {
								currentStartDate = this.MasterArea.StartDate;
								currentEndDate = this.MasterArea.EndDate;
							}
							if (currentStartDate != 0) {
								if (currentEndDate != 0) {
									remainTime = string.Format (GameDefine.REMAIN_TIME, TimeHelper.RemainTimeFull (currentEndDate));
								} else if (this.MasterArea.DayOfWeekTypeList.Count == 0) {
									remainTime = string.Format (GameDefine.REMAIN_TIME, this.RemainTime);
								} else {
									remainTime = string.Format (GameDefine.REMAIN_TIME, TimeHelper.RemainTimeFull (TimeHelper.TimeToEndDay ()));
								}
							}
						} else if (this.MasterArea.AreaType == AreaTypeEnum.SPECIAL) {
							if (StartDate > 0) {
								remainTime = string.Format(GameDefine.REMAIN_TIME, this.RemainTime);
							} else {
								remainTime = string.Empty;
							}
						} else if (this.MasterArea.AreaType == AreaTypeEnum.GUERRILLA) {
							// GuerrillaQuest runs its lookup on each read, once for the check and
							// again for EndTime.
							if (this.GuerrillaQuest != null) {
								remainTime = string.Format (GameDefine.REMAIN_TIME, TimeHelper.RemainTimeForGuerrilla (GuerrillaQuest.EndTime));
							}
						} else if (this.MasterArea.AreaType == AreaTypeEnum.TICKET) {
                            // IsActiveTicketArea reads RemainMinutes, which may deactivate the
                            // area.
                            if (this.IsActiveTicketArea)
                            {
                                remainTime = string.Format(GameDefine.REMAIN_TIME, TimeHelper.EndTimeTicketQuest(this.RemainMinutes));
                            }
                            else
                            {
                                remainTime = string.Format(GameDefine.REMAIN_TICKET, this.RemainTicket);
                            }
						}
					}
				}
				// Description is always prefixed with a sized space tag, even when no remaining
				// time was found.
				remainTime = this.Description + "<size=30> </size>"+ remainTime;
				return remainTime;
            }
        }

        public bool IsShowAreaIcon
        {
            get
            {
                bool isShow = false;
                if(this.MasterArea!= null && this.MasterArea.AttributeType != AttributeTypeEnum.LIGHT)
                {
                    return true;
                }
                return isShow;
            }
        }

		public bool IsShowBadgeGuerrilla {
			get {
				var isShow = false;
				// Only applies while VersionControl.IsApplyPushMissionV2 is off. As a side effect
				// it fills BadgeMissionGuerrila, so read that property after this one.
				if (!VersionControl.IsApplyPushMissionV2 && this.MasterArea != null && this.MasterArea.AreaType == AreaTypeEnum.GUERRILLA) {
					var missionGuerrilla = SF.Get<MissionService> ().GetUserMission (GameDefine.MISSION_GUERRILLA);
					if (missionGuerrilla != null && missionGuerrilla.IsActived && missionGuerrilla.StatusType == MissionStatusTypeEnum.VIEWED) {
						if (missionGuerrilla.MasterMission != null) {
							BadgeMissionGuerrila = string.Format (GameDefine.BADGE_IN_AREA_LIST, missionGuerrilla.MasterMission.PopupStartTitle);
						}
						return true;
					}
				}
				return isShow;
			}
		}

		public bool IsShowBadgeGuerrillaInTime {
			get {
				var isShow = false;
				if (this.MasterArea != null && this.MasterArea.AreaType == AreaTypeEnum.GUERRILLA) {
					return true;
				}
				return isShow;
			}
		}

		public bool IsShowBadgeTicket{
			get{
				var isShow = false;
				// Only for one specific ticket area. BadgeTicketText is set as a side effect when
				// the mission is active and viewed.
				if (this.MasterArea != null && this.MasterArea.Id == GameDefine.AREA_MISSION_7 && this.MasterArea.AreaType == AreaTypeEnum.TICKET) {
					var missionTicket = SF.Get<MissionService> ().GetUserMission (GameDefine.MISSION_7);
					if (missionTicket != null && missionTicket.IsActived && missionTicket.StatusType == MissionStatusTypeEnum.VIEWED) {
						BadgeTicketText =  string.Format (GameDefine.BADGE_IN_AREA_LIST, missionTicket.MasterMission.PopupStartTitle);
						return true;
					}
				}
				return isShow;
			}
		}

		public string BadgeTicketText {get;set;}

        public bool IsShowInTimeOnly
        {
            get
            {
                bool isShow = false;
                // True for an active guerrilla area the user has already viewed.
                if (this.MasterArea != null && this.MasterArea.AreaType == AreaTypeEnum.GUERRILLA && this.IsActived && this.StatusType == QuestStatusTypeEnum.VIEWED)
                {
					return true;
                }
                return isShow;
            }
        }
        public bool ShowBadgeMission
        {
            get
            {
                var isShow = false;
				// Two missions are checked in order, and the first unfinished one whose stage
				// belongs to this area wins. BadgeMission is set as a side effect.
				var mission = SF.Get<MissionService> ().GetUserMission (GameDefine.MISSION_5);
				if (mission != null && mission.StatusType != MissionStatusTypeEnum.DONE && this.MasterArea != null) {
					foreach (var stage in this.MasterArea.StageList) {
						if (stage.Id == mission.MasterMission.StageId) {
							BadgeMission = string.Format (GameDefine.BADGE_IN_AREA_LIST, mission.MasterMission.PopupStartTitle);
							return true;
						}
					}
				}
				mission = SF.Get<MissionService> ().GetUserMission (GameDefine.MISSION_ID_65);
				if (mission != null && mission.StatusType != MissionStatusTypeEnum.DONE && this.MasterArea != null) {
					foreach (var stage in this.MasterArea.StageList) {
						if (stage.Id == mission.MasterMission.StageId) {
							BadgeMission = string.Format (GameDefine.BADGE_IN_AREA_LIST, mission.MasterMission.PopupStartTitle);
							return true;
						}
					}
				}
                return isShow;
            }
        }
		public string BadgeMission {get;set;}
		public string BadgeMissionGuerrila {get;set;}

		public List<string> DescriptionCampaign{
			get{
				var desData = new List<string>();
				// DescriptionTime is rebuilt alongside the returned labels, and every Add to one
				// list is matched by an Add to the other.
				DescriptionTime = new List<string>();
				if (this.MasterArea != null && this.MasterArea.AreaType != AreaTypeEnum.TICKET) {
					var currentTime = TimeHelper.CurrentTimeStamp ();
					var strTimeRemain = string.Empty;
					var strBeginDate = string.Empty;
					var lastEndDate = 0L;
					if (MasterArea.AreaType == AreaTypeEnum.EVENT || this.MasterArea.AreaType == AreaTypeEnum.MATERIAL) {
						var currentTimeSchedule = GetCurrentSchedule;
						if (!currentTimeSchedule.Equals (new KeyValuePair<long,long> ())) {
							lastEndDate = GetCurrentSchedule.Value;
						} else {
							lastEndDate = this.MasterArea.EndDate;
						}
						if (lastEndDate != 0) {
							strTimeRemain = string.Format (GameDefine.REMAIN_TIME, TimeHelper.RemainTimeFull (lastEndDate));
						}
						if (strTimeRemain != GameDefine.REMAIN_TIME_2 || strTimeRemain != string.Empty) {
							strBeginDate = strTimeRemain;
						} else {
							strBeginDate = " ";
						}
					} else if (this.MasterArea.AreaType == AreaTypeEnum.GUERRILLA && GuerrillaQuest != null) {
						// The guerrilla end is a time of day parsed with TimeSpan.Parse, which
						// throws on a malformed string.
						lastEndDate = (long)TimeSpan.Parse (GuerrillaQuest.EndTime).TotalMilliseconds;
						if (TimeHelper.RemainTimeForGuerrilla (GuerrillaQuest.EndTime) != "-1") {
							strTimeRemain = string.Format (GameDefine.REMAIN_TIME, TimeHelper.RemainTimeForGuerrilla (GuerrillaQuest.EndTime));
						}
						if (strTimeRemain != GameDefine.REMAIN_TIME_2) {
							strBeginDate = strTimeRemain;
						} else {
							strBeginDate = " ";
						}
					} else if (this.MasterArea.AreaType == AreaTypeEnum.SPECIAL) {
						strTimeRemain = string.Format (GameDefine.REMAIN_TIME, RemainTime);
						if (strTimeRemain != GameDefine.REMAIN_TIME_2 || strTimeRemain != string.Empty) {
							strBeginDate = strTimeRemain;
						} else {
							strBeginDate = " ";
						}
					}
					// Builds one row per campaign type in enum order.
					var sliceCampain = GetCampaignList (currentTime).OrderBy (s=>s.Key);
					foreach (var task in sliceCampain) {
						var description = string.Empty;
						if (task.Key == CampaignTypeEnum.HALF_STAMINA_COST) {
							description = GameDefine.HAFT_STAMINA;
						} else if (task.Key == CampaignTypeEnum.DOUBLE_DROP_RATE) {
							description = GameDefine.DOUBLE_DROP;
						} else if (task.Key == CampaignTypeEnum.DOUBLE_EXP) {
							description = GameDefine.DOUBLE_EXP;
						} else {
							description = GameDefine.DOUBLE_GOLD;
						}
						// If the area ends before the campaign's remaining duration, the row shows
						// the area's countdown. Example: area ends in 2h and campaign lasts 5h, so
						// the row shows 2h. SPECIAL areas qualify only once started.
						if (this.MasterArea.AreaType != AreaTypeEnum.NORMAL && lastEndDate - TimeHelper.CurrentTimeStamp () < task.Value) {
							if (this.MasterArea.AreaType != AreaTypeEnum.SPECIAL || (this.MasterArea.AreaType == AreaTypeEnum.SPECIAL && StartDate > 0)) {
								desData.Add (description);
								if (strTimeRemain != GameDefine.REMAIN_TIME_2) {
									DescriptionTime.Add (strTimeRemain);
								} else {
									DescriptionTime.Add (" ");
								}
							}
						} else {
							// Otherwise the row shows the campaign's own remaining milliseconds.
							var strTime = string.Format (GameDefine.REMAIN_TIME, TimeHelper.RemainTimeMillisecondsFull (task.Value));
							if (strTime != string.Empty) {
								desData.Add (description);
								if (strTime != GameDefine.REMAIN_TIME_2) {
									DescriptionTime.Add (strTime);
								} else {
									DescriptionTime.Add (" ");
								}
							}
						}
					}
					// The closing event-time row is added for every non-NORMAL area, except
					// SPECIAL areas that have not started.
					if (this.MasterArea.AreaType != AreaTypeEnum.NORMAL && this.MasterArea.AreaType != AreaTypeEnum.SPECIAL) {
						desData.Add (GameDefine.REMAIN_EVENT_TIME);
						DescriptionTime.Add (strBeginDate);
					} else if (this.MasterArea.AreaType == AreaTypeEnum.SPECIAL && StartDate > 0) {
						desData.Add (GameDefine.REMAIN_EVENT_TIME);
						DescriptionTime.Add (strBeginDate);
					}
				} else {
					// TICKET areas: while active, the label is blank and the time is shown.
					// Otherwise the ticket count fills both lists.
					var strRemain = string.Empty;
					if (IsActiveTicketArea) {
                        strRemain = string.Format(GameDefine.REMAIN_TIME, TimeHelper.EndTimeTicketQuest(this.RemainMinutes));
						desData.Add (" ");
					} else {
						strRemain = string.Format (GameDefine.REMAIN_TICKET, this.RemainTicket);
						desData.Add (strRemain);
					}
					DescriptionTime.Add (strRemain);

				}
				// A player-limit row ends the list. MULTI with LimitGuest 1 shows the two-player
				// text.
				if (this.MasterArea != null) {
					if (this.MasterArea.LimitType == LimitType.MULTI) {
						if (this.MasterArea.LimitGuest == 1) {
							desData.Add (GameDefine.QUEST_TWO_PLAYER);
							DescriptionTime.Add (GameDefine.QUEST_TWO_PLAYER);
						} else {
							desData.Add (GameDefine.MULTI_QUEST_ONLY);
							DescriptionTime.Add (GameDefine.MULTI_QUEST_ONLY);
						}
					} else if (this.MasterArea.LimitType == LimitType.SINGLE) {
						desData.Add (GameDefine.SINGLE_QUEST_ONLY);
						DescriptionTime.Add (GameDefine.SINGLE_QUEST_ONLY);
					}
				}
				return desData;
			}
		}

        public bool IsShowRecommendChar
        {
            get
            {
                if(this.MasterArea!= null && this.MasterArea.MonsterList.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

		public int LimitRankInStage
        {
            get;set;
        }

		/// <summary>
		/// Returns false when locked or when any stage lacks a rank limit. Otherwise it stores the
		/// smallest LimitUserRank, e.g. stages at 20 and 15 give 15. With no stages it returns true
		/// and leaves int.MaxValue.
		/// </summary>
		public bool IsLimitRank{
			get{
				if (IsLocked) {
					return false;
				}
				LimitRankInStage = int.MaxValue;
				foreach (var userStage in this.UserStageList) {
					if (userStage.IsLimitRank) {
						if (userStage.MasterStage.LimitUserRank < LimitRankInStage) {
							LimitRankInStage = userStage.MasterStage.LimitUserRank;
						}
					} else {
						return false;
					}
				}
				return true;
			}
		}
        
		public bool IsUsedNewFrame
        {
            get;set;
        }

		public string DifficultString
		{
			get
			{
				// IsUsedNewFrame is reset and set here, so it is only meaningful after this getter
				// runs. EXCELLENT takes precedence over KINGBOSS.
				IsUsedNewFrame = false;
				if(MasterArea.DifficultType == DifficultTypeEnum.EXCELLENT)
				{
					IsUsedNewFrame = true;
					return GameDefine.EXCELLENT_TYPE;
				}

				if(MasterArea.BadgeType == BadgeTypeEnum.KINGBOSS)
				{
					IsUsedNewFrame = true;
					return GameDefine.KINGBOSS_TYPE;
				}

				return string.Empty;
			}
		}

		public BadgeTypeEnum BadgeType
		{
			get
			{
				return this.MasterArea.BadgeType;
			}
		}

		public void ResetRef()
		{
			// The next MasterArea or UserStageList read reloads from storage. _isLocked is left as
			// is.
			_userStageList = null;
			_masterArea = null;
		}
		#endregion
	}
}
