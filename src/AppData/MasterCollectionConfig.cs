/*
 * Holds one collection-screen configuration record made only of string identifiers: frames, badge
 * backgrounds, progress images, quantity icons, a limit badge and its detail, attribute icons,
 * stone images and animation ids with their text variants. The Deserialize overloads pass a
 * dictionary to ParseObject, which copies each key into its property with an empty string as the
 * fallback. The class performs no lookups and keeps no caches, so ResetRef has nothing to clear.
 * Serialize returns the stored text for Id from the CRUD layer instead of encoding the properties.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
	/// <summary>
	/// コレクション一覧設定
	/// </summary>
	public class MasterCollectionConfig : JsonSerializer
	{
		/// <summary>
		/// コレクション一覧設定
		/// </summary>
		public string Id
		{
			get;
			private set;	
		}
		/// <summary>
		/// フレームON（OFFの場合は空）
		/// </summary>
		public string NoneFrameId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// ブロンズのフレーム
		/// </summary>
		public string BronzeFrameId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// シルバーフレーム
		/// </summary>
		public string SilverFrameId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// ゴールドフレーム
		/// </summary>
		public string GoldFrameId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// ブロンズのバッジの背景画像
		/// </summary>
		public string BronzeBgImageId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// シルバーのバッジの背景画像
		/// </summary>
		public string SilverBgImageId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// ゴールドのバッジの背景画像
		/// </summary>
		public string GoldBgImageId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// ブロンズのプログレス
		/// </summary>
		public string BronzeProgressImageId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// シルバーのプログレス
		/// </summary>
		public string SilverProgressImageId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// プログレスのノーマルコンプリート
		/// </summary>
		public string NormalCompleteProgressImageId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// プログレスのフルコンプリート
		/// </summary>
		public string FullCompleteProgressImageId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// 限界バッジ
		/// </summary>
		public string LimitBadgeId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// ○枚の数量（ブロンズ）
		/// </summary>
		public string BronzeQuantityIcon 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// ○枚の数量（シルバー）
		/// </summary>
		public string SilverQuantityIcon 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// ○枚の数量（ゴールド）
		/// </summary>
		public string GoldQuantityIcon 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// 限界バッジの詳細ポップアップ
		/// </summary>
		public string LimitMonsterDetail 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// モンスター情報にストーンが無い時の表示
		/// </summary>
		public string NoneStoneImageId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// スキルアイコン：火
		/// </summary>
		public string AttributeFireImageId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// スキルアイコン：木
		/// </summary>
		public string AttributeTreeImageId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// スキルアイコン：水
		/// </summary>
		public string AttributeWaterImageId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// スキルアイコン：光
		/// </summary>
		public string AttributeLightImageId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// スキルアイコン：闇
		/// </summary>
		public string AttributeDarkImageId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// なし
		/// </summary>
		public string AttributeNoneImageId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// ステータス欄プログレスバー
		/// </summary>
		public string StatusProgressBg 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// ストーン①
		/// </summary>
		public string StoneImageId1 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// ストーン②
		/// </summary>
		public string StoneImageId2 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// NEW画像個別
		/// </summary>
		public string NewImageForAnim 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// 限界画像個別
		/// </summary>
		public string LimitImageForAnim 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// ノーマルコンプリート！
		/// </summary>
		public string NormalCompleteAnimId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// フルコンプリート！
		/// </summary>
		public string FullCompleteAnimId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// バッジ画像サイズを10%UP
		/// </summary>
		public string BadgeImageReceiveAnim 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// ノーマルコンプリート獲得アニメーション
		/// </summary>
		public string BadgeCompleteRewardDetail 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// 受け取りマーク
		/// </summary>
		public string AnimationReceivedImageId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// ノーマルコンプリート！
		/// </summary>
		public string TextNormalCompleteAnimId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// フルコンプリート！
		/// </summary>
		public string TextFullCompleteAnimId 
		{ 
			get;
			private set;  
		}
		public string GetId()
		{
			// Id is already a string, so ToString returns the same text. Id is null until a
			// dictionary has been parsed, and calling ToString on it then throws
			// NullReferenceException.
			return this.Id.ToString ();
		}

		public string Serialize ()
		{
			// Returns the CRUD store's text for Id, so values set on this object after loading are
			// not reflected.
			return CRUDFactory.GetCRUDByModel<MasterCollectionConfig> ().GetSerializeFromDB (this.Id);
		}

		public void Deserialize(Dictionary<string, object> dict) {
			this.ParseObject (dict);
		}

		public void Deserialize(string json)
		{
			var data = Json.Deserialize (json) as Dictionary<string, object>;
			// When the JSON root is not an object, data is null and no property is set.
			this.ParseObject (data);
		}

		private void ParseObject(Dictionary<string, object> data)
		{

			// Null input leaves every property at its previous value, which is null for a fresh
			// instance.
			if (data != null)
			{
			// Every field here is a string with an empty-string fallback, so once a dictionary has
			// been parsed a missing key reads as "" and never as null.
			this.Id = JsonParser.GetString(data, "id", string.Empty);
			this.NoneFrameId = JsonParser.GetString(data, "none_frame_id", string.Empty);
			this.BronzeFrameId = JsonParser.GetString(data, "bronze_frame_id", string.Empty);
			this.SilverFrameId = JsonParser.GetString(data, "silver_frame_id", string.Empty);
			this.GoldFrameId = JsonParser.GetString(data, "gold_frame_id", string.Empty);
			// The three badge background properties end in BgImageId, but they read keys spelled
			// with background, such as bronze_background_image_id. Keep the key names as they are
			// when renaming the properties.
			this.BronzeBgImageId = JsonParser.GetString(data, "bronze_background_image_id", string.Empty);
			this.SilverBgImageId = JsonParser.GetString(data, "silver_background_image_id", string.Empty);
			this.GoldBgImageId = JsonParser.GetString(data, "gold_background_image_id", string.Empty);
			this.BronzeProgressImageId = JsonParser.GetString(data, "bronze_progress_image_id", string.Empty);
			this.SilverProgressImageId = JsonParser.GetString(data, "silver_progress_image_id", string.Empty);
			this.NormalCompleteProgressImageId = JsonParser.GetString(data, "normal_complete_progress_image_id", string.Empty);
			this.FullCompleteProgressImageId = JsonParser.GetString(data, "full_complete_progress_image_id", string.Empty);
			this.LimitBadgeId = JsonParser.GetString(data, "limit_badge_id", string.Empty);
			// The quantity icon properties read keys ending in _quantity_image_id, and
			// LimitMonsterDetail below reads limit_monster_detail_id, so the property names and
			// the data keys do not match word for word.
			this.BronzeQuantityIcon = JsonParser.GetString(data, "bronze_quantity_image_id", string.Empty);
			this.SilverQuantityIcon = JsonParser.GetString(data, "silver_quantity_image_id", string.Empty);
			this.GoldQuantityIcon = JsonParser.GetString(data, "gold_quantity_image_id", string.Empty);
			this.LimitMonsterDetail = JsonParser.GetString(data, "limit_monster_detail_id", string.Empty);
			this.NoneStoneImageId = JsonParser.GetString(data, "none_stone_image_id", string.Empty);
			// The attribute icon keys end in _image without _id, while the matching properties end
			// in ImageId.
			this.AttributeFireImageId = JsonParser.GetString(data, "attribute_fire_image", string.Empty);
			this.AttributeTreeImageId = JsonParser.GetString(data, "attribute_tree_image", string.Empty);
			this.AttributeWaterImageId = JsonParser.GetString(data, "attribute_water_image", string.Empty);
			this.AttributeLightImageId = JsonParser.GetString(data, "attribute_light_image", string.Empty);
			this.AttributeDarkImageId = JsonParser.GetString(data, "attribute_dark_image", string.Empty);
			this.AttributeNoneImageId = JsonParser.GetString(data, "attribute_none_image", string.Empty);
			// StatusProgressBg takes its key with the same words as its name, status_progress_bg.
			this.StatusProgressBg = JsonParser.GetString(data, "status_progress_bg", string.Empty);
			// The stone keys put the number after id, as stone_image_id_1 and stone_image_id_2,
			// matching StoneImageId1 and StoneImageId2.
			this.StoneImageId1 = JsonParser.GetString(data, "stone_image_id_1", string.Empty);
			this.StoneImageId2 = JsonParser.GetString(data, "stone_image_id_2", string.Empty);
			this.NewImageForAnim = JsonParser.GetString(data, "new_image_for_anim", string.Empty);
			this.LimitImageForAnim = JsonParser.GetString(data, "limit_image_for_anim", string.Empty);
			// Each animation id and its text variant further below read separate keys, so
			// normal_complete_anim_id and text_normal_complete_anim_id can hold different values.
			this.NormalCompleteAnimId = JsonParser.GetString(data, "normal_complete_anim_id", string.Empty);
			this.FullCompleteAnimId = JsonParser.GetString(data, "full_complete_anim_id", string.Empty);
			// BadgeImageReceiveAnim, BadgeCompleteRewardDetail and AnimationReceivedImageId read
			// keys that use the same words as their property names.
			this.BadgeImageReceiveAnim = JsonParser.GetString(data, "badge_image_receive_anim", string.Empty);
			this.BadgeCompleteRewardDetail = JsonParser.GetString(data, "badge_complete_reward_detail", string.Empty);
			this.AnimationReceivedImageId = JsonParser.GetString(data, "animation_received_image_id", string.Empty);
			this.TextNormalCompleteAnimId = JsonParser.GetString(data, "text_normal_complete_anim_id", string.Empty);
			this.TextFullCompleteAnimId = JsonParser.GetString(data, "text_full_complete_anim_id", string.Empty);


			}

		}
		/// <summary>
		/// Has no body, because this class keeps no cached lookups to clear.
		/// </summary>
		public void ResetRef ()
		{
		}
	}
}
