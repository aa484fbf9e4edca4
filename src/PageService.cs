using AppData;
using BriteLix;

/// <summary>
/// The static pages of the master data (help, terms, contact ...), by id.
/// </summary>
public class PageService : DomainService<MasterPage>, IService
{
    public PageService()
    {
        crud = CRUDFactory.GetCRUDByModel<MasterPage>();
    }

    public void Init()
    {
    }
}
