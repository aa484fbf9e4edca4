/*
 * Sets the user code on the stored account in two steps. ProcessLogic assigns the code and reports
 * SUCCESS or FAIL, and Persist writes the account only on SUCCESS. Submit runs both with the
 * account and code captured in the constructor.
 */
using BriteLix;

public class SetUserIdBL : IBusinessLogic
{
    public class SetUserIdResult : BusinessResult
    {
        public SetUserIdResult()
        {

        }

        public AppData.UserAccount UserAccountResult { get; set; }
    }

    private readonly string userCodeRef;
    private readonly AppData.UserAccount userAccountRef;
    private readonly UserCRUD<AppData.UserAccount> userAccountCrud;

    public SetUserIdBL(string userCode)
    {
        userAccountCrud = CRUDFactory.GetUserCRUDByModel<AppData.UserAccount>();
        // Read once here, so changes made between construction and Submit are not seen; a null
        // account makes Submit report FAIL and write nothing.
        userAccountRef = userAccountCrud.FindOne();



        userCodeRef = userCode;
    }

    public SetUserIdResult ProcessLogic(string userCode, AppData.UserAccount userAccount)
    {
        var setUserIdResult = new SetUserIdResult();
        if (userAccount != null)
        {
            userAccount.UserCode = userCode;
            setUserIdResult.result = BusinessResult.SUCCESS;
            setUserIdResult.UserAccountResult = userAccount;
        }
        else
        {
            setUserIdResult.result = BusinessResult.FAIL;
        }

        return setUserIdResult;
    }

    private void Persist(SetUserIdResult result)
    {
        if (result.result == BusinessResult.SUCCESS)
        {
            userAccountCrud.Update(result.UserAccountResult);
        }
    }

    public BusinessResult Submit()
    {
        var setIdResult = ProcessLogic(userCodeRef, userAccountRef);
        Persist(setIdResult);

        return setIdResult;
    }

}
