/// <summary>
/// Nine environments: four base ones, four _E counterparts, and Prod_UAT at 8; Dev is the default.
/// </summary>
public enum EnvironmentType
{
	Dev, QC, Beta, Prod,
	Dev_E, QC_E, Beta_E, Prod_E,
	Prod_UAT,
}
