/// <summary>
/// Accumulates outcomes across several actions: NONE until set, then OK after successes. NOK sticks
/// once any failure is reported, because a later success cannot overwrite it.
/// </summary>
public class CRUDActionResult
{
	public enum Result
	{
		NONE,
		OK,
		NOK
	}

	private CRUDActionResult.Result result;

	public CRUDActionResult()
	{
	}

	public void SetResult(bool res)
	{
		if (res)
		{
			if (this.result == CRUDActionResult.Result.NONE)
			{
				this.result = CRUDActionResult.Result.OK;
			}
		}
		else
		{
			this.result = CRUDActionResult.Result.NOK;
		}
	}

	public CRUDActionResult.Result GetResult()
	{
		return this.result;
	}
}
