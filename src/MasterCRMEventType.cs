/// <summary>
/// Three event kinds; ALL is 0 and so the default.
/// </summary>
public enum MasterCRMEventType {	
	ALL, Reception, Attracting
}
