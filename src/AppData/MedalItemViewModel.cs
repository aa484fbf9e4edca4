/*
 * Wraps one medal exchange master entry for display and runs its exchange flow. A click first asks
 * MedalExchangeService to confirm the exchange by the entry's id. A failure shows a full monster
 * box dialog, a full skill box dialog or a not-enough-medal message, depending on the error code.
 * A success opens a confirm dialog whose Yes callback performs the exchange and shows a success
 * message. The entry kept at construction supplies the id for both service calls.
 */
using UnityEngine;
using AppData;

namespace AppData
{
	public class MedalItemViewModel
	{
		public string MedalName;
		public string Icon;
		public int Price;
		private MasterMedalExchange masterMedalExchange;
        /// <summary>
        /// Holds the latest confirmation outcome and is overwritten on every exchange click.
        /// </summary>
        public MedalExchangeService.MedalResult result;
		public MedalItemViewModel (MasterMedalExchange medal) {
			// The format receives the title as argument 0 and the quantity as argument 1.
			MedalName = string.Format (GameDefine.MEDAL_ITEM_TITLE, medal.Title, medal.Quantity);
			Price = medal.MedalValue;
			masterMedalExchange = medal;
			Icon = medal.IconId;
		}


		public void OnClickExchange () {
			result = SF.Get<MedalExchangeService>().ExchangeConfirm(masterMedalExchange.GetId());
			if (result.result == BusinessResult.FAIL) {
                if (result.errorCode == BusinessResult.ERROR_CODE_MONSTER_BOX_IS_FULL)
                {
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FULL_MONSTER_BOX);
                }
                else if (result.errorCode == BusinessResult.ERROR_CODE_JEWEL_BOX_IS_FULL)
                {
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FULL_SKILL_BOX);
                }
                else
                {
                    FailExchange();
                }

            } else {
				// Nothing is exchanged yet; ProcessExchange runs only from the Yes callback.
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_EXCHANGE_MEDAL_CONFIRM, DialogContext.CreateCallBacks(new BaseContext.Callback(OnClickNo), new BaseContext.Callback(OnClickYes)), masterMedalExchange); 
			}
		}

		public void OnClickNo(params object[] args) {
		}

		public void OnClickYes(params object[] args) {
			SF.Get<MedalExchangeService>().ProcessExchange(masterMedalExchange.GetId());
			SceneManager.Instance.ShowMessageDialog(GameDefine.EXCHANGE_SUCCESS, string.Empty);
		}

		public void FailExchange () {
			SceneManager.Instance.ShowMessageDialog(GameDefine.TITLE_NOT_ENOUGH_MEDAL, GameDefine.CONTENT_NOT_ENOUGH_MEDAL);
		}

	}
}
