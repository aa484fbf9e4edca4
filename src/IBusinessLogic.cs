/// <summary>
/// Runs synchronously and returns the BusinessResult directly, unlike IGameBusinessLogic, which
/// hands it to a callback.
/// </summary>
public interface IBusinessLogic
{
    BusinessResult Submit();
}
