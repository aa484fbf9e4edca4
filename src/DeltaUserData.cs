/*
 * Holds one change to a user record, built through chainable setters, and turns it into a
 * dictionary for a request body. The "data" key is added only when Data is set, and DiffType is
 * written as its enum name.
 */
using System.Collections.Generic;

public class DeltaUserData
{
	public string Type { get; internal set; }
	public string Id { get; internal set; }
	public DiffTypeEnum DiffType { get; internal set; }
	public UserModel Data { get; internal set; }

	public DeltaUserData setType(string type)
	{
		this.Type = type;
		return this;
	}

	public DeltaUserData setId(string id)
	{
		this.Id = id;
		return this;
	}

	public DeltaUserData setDiffType(DiffTypeEnum diffType)
	{
		this.DiffType = diffType;
		return this;
	}

	public DeltaUserData setData(UserModel data)
	{
		this.Data = data;
		return this;
	}

	public Dictionary<string, object> ToDict()
	{
		var result = new Dictionary<string, object>();
		result.Add("type", Type);
		result.Add("data_id", Id);
		result.Add("diff_type", DiffType.ToString());

		if (Data != null)
		{
			result.Add("data", Data.ToDict());
		}

		return result;
	}
}
