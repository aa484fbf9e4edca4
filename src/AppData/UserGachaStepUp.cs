/*
 * Tracks a user's position in a step-up gacha by storing the current step and an end flag. Steps
 * are mapped to gacha records through the step-up master found by Id. GetCurrentStep clamps the
 * stored step to the master's step count, GetMaxStep reports that count, and GetGachaStep looks up
 * the gacha for one step number.
 */
using System.Collections.Generic;
using MiniJSON;
using System;
using Debug = UnityEngine.Debug;

namespace AppData
{
	/// <summary>
	/// ユーザー -> ガチャ.
	/// </summary>
	public class UserGachaStepUp : BaseModel, JsonSerializer, UserModel 
	{
		private MasterGachaStepUp _masterGachaStepUp;

		public UserGachaStepUp()
		{
            this.CurrentStep = 0;
            this.IsEnd = false;
		}

        public int CurrentStep { get; set; }
        public bool IsEnd { get; set; }

		public string GetId()
		{
			return this.Id;
		}
		
		public string Serialize()
		{	
			return Json.Serialize (this.ToDict());
		}

		public Dictionary<string, object> ToDict()
		{
			var dict = GetDefaultDict ();
			dict.Add ("id", Id);
            dict.Add("current_step", CurrentStep);
            dict.Add("is_end", IsEnd);
			return dict;
		}
		
		public void Deserialize(Dictionary<string, object> dict)
		{
			ParseObject(dict);
		}
		
		public void Deserialize(string json)
		{
			Dictionary<string, object> data = Json.Deserialize(json) as Dictionary<string, object>;
			if (data == null)
				return;
			
			ParseObject(data);
		}

		private void ParseObject(Dictionary<string, object> data)
		{
			if (data == null) {
                return;
            }
            ParseDefaultData(data);
			Id = JsonParser.GetString(data, "id", string.Empty);
            CurrentStep = JsonParser.GetInt(data, "current_step", 0);
            IsEnd = JsonParser.GetBool(data, "is_end", false);
		}

		public MasterGachaStepUp MasterGachaStepUp
		{
			get {
				if (_masterGachaStepUp == null)
				{
                    // Only a master that was found is cached; a null result is looked up again on
                    // the next read.
                    _masterGachaStepUp = CRUDFactory.GetCRUDByModel<MasterGachaStepUp>().FindById(Id); 
				}
				return this._masterGachaStepUp; 
			}
		}

        /// <summary>
        /// 指定したステップのマスターガチャデータを返却。
        /// </summary>
        /// <param name="step">ステップ</param>
        /// <returns>マスターガチャデータ</returns>
		public MasterGacha GetGachaStep(int step)
		{
			MasterGacha masterGacha = null;
			// Returns the gacha of the first entry whose Num equals step, or null when no entry
			// matches.
			foreach (CommonObj.ItemNum item in this.MasterGachaStepUp.StepInfoList)
			{
				if(step == item.Num)
				{	
					masterGacha = SF.Get<GachaService>().FindById(item.Id);
					break;
				}
			}
			return masterGacha;
		}

        /// <summary>
        /// 現在のStepを取得
		/// ※ 全ステップ終了時以外、0にならないように補正する。
        /// </summary>
        /// <returns>現在のStep</returns>
        public int GetCurrentStep()
        {
			int result = this.CurrentStep;
			// Clamping example with five steps: a stored 0 becomes 1, 3 stays 3, and 7 becomes 5.
			// The upper check tests CurrentStep, not result, so with an empty step list a stored 2
			// yields 0.
			if (this.CurrentStep < 1)
			{
				result = 1;
			}

			if (this.MasterGachaStepUp != null 
				&& this.MasterGachaStepUp.StepInfoList != null 
                && this.CurrentStep > this.MasterGachaStepUp.StepInfoList.Count)
			{
				result = this.MasterGachaStepUp.StepInfoList.Count;
			}
			return result;
        }

		/// <summary>
		/// 最大ステップ数を取得。
		/// </summary>
		/// <returns>最大ステップ数</returns>
		public int GetMaxStep()
		{
			int result = 0;
			// Returns 0 when the master record or its step list is missing.
			if (this.MasterGachaStepUp != null 
                && this.MasterGachaStepUp.StepInfoList != null)
			{
				result = this.MasterGachaStepUp.StepInfoList.Count;
			}
			return result;
		}

		public void ResetRef()
		{
			// Makes the next MasterGachaStepUp read query the store again.
			_masterGachaStepUp = null;
		}
	}
}
