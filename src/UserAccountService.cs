/*
 * Keeps a single local user account row and exposes its user code and alpha flag. Init must run
 * first so that a row exists. When the row is missing, the getters fall back to an empty string or
 * false and the setters do nothing.
 */
using System;
using AppData;
using BriteLix;

public class UserAccountService : DomainService<UserAccount>, IService
{
    public UserAccountService()
    {
    }

    UserCRUD<UserAccount> UserDomainCrud
    {
        get
        {
            // A CRUD object is requested from the factory on every access rather than kept.
            return CRUDFactory.GetUserCRUDByModel<UserAccount>();
        }
    }

    public void Init()
    {
        var model = UserDomainCrud.FindOne();
        if (model == null)
        {
            model = new UserAccount();
            // The first row always gets Id "0".
            model.Id = "0";
            UserDomainCrud.Insert(model);
        }
    }

    public string GetUserCode()
    {
        var model = UserDomainCrud.FindOne();
        return model != null ? model.UserCode : String.Empty;
    }

    public void SetUserCode(string userCode)
    {
        var model = UserDomainCrud.FindOne();
        if (model != null)
        {
            model.UserCode = userCode;
            UserDomainCrud.Update(model);
        }
    }

    public bool IsUserAlpha()
    {
        var model = UserDomainCrud.FindOne();
        return model != null ? model.IsUserAlpha : false;
    }

    public void SetIsUserAlpha(bool isUserAlpha)
    {
        var model = UserDomainCrud.FindOne();
        if (model != null)
        {
            model.IsUserAlpha = isUserAlpha;
            UserDomainCrud.Update(model);
        }
    }
}
