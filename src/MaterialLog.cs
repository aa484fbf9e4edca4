/*
 * Holds one material movement for the event log and turns it into the builder entity for its
 * direction. GetSink gives a sink entity only for SINK, and GetSource gives a source entity only
 * for SOURCE, so at most one of them is non-null for an instance.
 */
using AppData;
using GarveTec;

/// <summary>
/// Builds the sink or source entity of materials for the event log: the master material, its name
/// and how many.
/// </summary>
public class MaterialLog
{
    private readonly TypeLogEnum typeLog;
    private readonly MasterMaterial masterMaterial;
    private readonly long num;
    private readonly string actionName;

    public MaterialLog(TypeLogEnum typeLog, MasterMaterial masterMaterial, long num, string actionName)
    {
        this.typeLog = typeLog;
        this.masterMaterial = masterMaterial;
        this.num = num;
        this.actionName = actionName;
    }

    public SinkBuilder.SinkEntity GetSink()
    {
        // A missing master material also yields null, so callers must check the result before
        // adding it to a builder.
        if (typeLog != TypeLogEnum.SINK || masterMaterial == null)
        {
            return null;
        }
        return new SinkBuilder.SinkEntity(masterMaterial.Id, EntityTypeEnum.MATERIAL.ToString(), num, actionName).SetEntityName(masterMaterial.Title);
    }

    public SourceBuilder.SourceEntity GetSource()
    {
        if (typeLog != TypeLogEnum.SOURCE || masterMaterial == null)
        {
            return null;
        }
        return new SourceBuilder.SourceEntity(masterMaterial.Id, EntityTypeEnum.MATERIAL.ToString(), num, actionName).SetEntityName(masterMaterial.Title);
    }
}
