/*
 * Wraps a CRUD object for UserFamily records; Init creates it, and the constructor calls Init.
 * Lookups by id fall back to a new unsaved instance, and SetViewedFamily marks a family as viewed.
 */
using System.Collections.Generic;
using AppData;
using BriteLix;

public class FamilyService : DomainService<UserFamily>, IService
{
    private CRUD<UserFamily> _userFamilyCrud;

    public FamilyService()
    {
        Init();
    }

    public void Init()
    {
        _userFamilyCrud = CRUDFactory.GetCRUDByModel<UserFamily> ();
    }

    public void SetViewedFamily(string id)
    {
        UserFamily userFamily = GetOrCreateUserFamily(id);
        if(!userFamily.IsViewedDetail)
        {
            userFamily.IsViewedDetail = true;
            Update(userFamily);
        }
    }

    private void Update(UserFamily family)
    {
        _userFamilyCrud.Update (family);
    }

    public UserFamily GetOrCreateUserFamily(string id)
    {
        var model = _userFamilyCrud.FindById (id);
        // When no record matches, a new instance holding only the id is returned, and nothing is
        // inserted here.
        if(model == null)
        {
            model = new UserFamily();
            model.Id = id;
        }
        return model;
    }

    public List<UserFamily> GetListUserFamily()
    {
        return _userFamilyCrud.GetListAll();
    }
}
