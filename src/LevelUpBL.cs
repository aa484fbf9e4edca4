/// <summary>
/// Declares a level-up entry point taking a monster and an exp value; as shown, ProcessLogic and
/// Submit both return null, and Persist writes nothing on success.
/// </summary>
public class LevelUpBL : IBusinessLogic
{
	private CRUD<AppData.UserMonster> userMonster;

	public LevelUpBL()
	{
	}

	public LevelUpResult ProcessLogic(AppData.UserMonster monster, int exp)
	{
		return null;
	}

	private void Persist(LevelUpResult result)
	{
		if (result.result == BusinessResult.SUCCESS)
		{
		}
	}

	public BusinessResult Submit()
	{
		return null;
	}

	public class LevelUpResult : BusinessResult
	{
		public LevelUpResult()
		{
		}

		public AppData.UserMonster UserMonsterResult
		{
			get;
			set;
		}
	}
}
