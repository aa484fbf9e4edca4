/// <summary>
/// The outcome of a service check on a given object (e.g. TeamService.IsValidTeam on a team): result
/// is BusinessResult.SUCCESS or FAIL, message says why it failed.
/// </summary>
public class ServiceResult : BriteLix.BusinessResult
{
    public ServiceResult()
    {
    }
}
