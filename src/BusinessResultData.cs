/// <summary>
/// The outcome of a business check (e.g. TeamService.IsValidTeam by team id): result is
/// BusinessResult.SUCCESS or FAIL, message says why it failed.
/// </summary>
public class BusinessResultData : BriteLix.BusinessResult
{
    public BusinessResultData()
    {
    }
}
