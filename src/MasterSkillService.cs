/*
 * Exposes master skill records through the shared domain service base.
 */
using AppData;

public class MasterSkillService : DomainService<MasterSkill>
{
    public MasterSkillService()
    {
        fda = CRUDFactory.GetCRUDByModel<MasterSkill>();
    }
}
