using System.Collections.Generic;
using System.Linq;

namespace AppData
{
	/// <summary>
	/// Growth pack parsed from JSON. Its rewards are kept sorted by Num.
	/// </summary>
	public class MasterGrowthPack : JsonSerializer {

		public MasterGrowthPack() { }
		
		/// <summary>
		/// Get Master ID
		/// </summary>
		public string Id { get; private set; }
		
		/// <summary>
		/// Get Title
		/// </summary>
		public string Title { get; private set; }

		/// <summary>
		/// Get Description
		/// </summary>
		public string Description { get; private set; }

		/// <summary>
		/// Get RecommendImageId
		/// </summary>
		public string RecommendImageId { get; private set; }

		/// <summary>
		/// Get RewardList
		/// </summary>
		public List<CommonObj.ItemNum> RewardList { get; private set; }
		
		/// <summary>
		/// Get RecommendRankList
		/// </summary>
		public List<CommonObj.Item> RecommendRankList { get; private set; }

		/// <summary>
		/// Get Object Id
		/// </summary>
		public string GetId()
		{
			return Id;
		}
		
		/// <summary>
		/// Save data
		/// </summary>
		public string Serialize()
		{
			return CRUDFactory.GetCRUDByModel<MasterGrowthPack>().GetSerializeFromDB(this.Id);
		}
		
		/// <summary>
		/// Deserialize data
		/// </summary>
		public void Deserialize( Dictionary<string, object> dict )
		{
			ParseObject( dict );
		}
		
		/// <summary>
		/// Deserialize data
		/// </summary>
		public void Deserialize( string json )
		{
			var structure = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
			if (structure != null)
			{
				ParseObject(structure);
			}
		}
		
		/// <summary>
		/// Parse Server Data to Model
		/// </summary>
		void ParseObject(Dictionary<string, object> data)
		{
			
			if (data == null)
				return ;
				
			Id = JsonParser.GetString(data, "id");
			Title = JsonParser.GetString(data, "title");
			Description = JsonParser.GetString(data, "description");
			RecommendImageId = JsonParser.GetString(data, "recommend_image_id");
			RewardList = CommonObj.ItemNum.ParseList(JsonParser.GetListDict (data, "reward_list"));
			// Sorted by Num in ascending order, so a list with Num values 30, 10 and 20 becomes
			// 10, 20, 30. OrderBy is stable, so entries with equal Num keep their JSON order.
			RewardList = RewardList.OrderBy(s => s.Num).ToList();
			RecommendRankList = CommonObj.Item.ParseList(JsonParser.GetListDict(data, "recommend_rank_list"));
		}
		
		/// <summary>
		/// Left empty because this model caches no lookups. It keeps the same ResetRef call as the
		/// other master models.
		/// </summary>
		public void ResetRef()
		{
		}

	}
}
