/// <summary>
/// Interface whose single member, Deserialize, takes no arguments and returns nothing.
/// </summary>
public interface ConfigSerialzer
{
	void Deserialize();
}
