/*
 * Subscribes the given handler to the CRUD's onChange event as soon as it is constructed, and
 * detach removes that same handler again.
 */
#define LOGGER


public class CRUDListener<T> where T : BaseModel, UserModel, new()
{
	private UserCRUD<T> crud;
	private CRUDOnChange<T> handler;
	
	public CRUDListener(UserCRUD<T> crud, CRUDOnChange<T> crudOnChange)
	{
		this.crud = crud;
		this.handler = crudOnChange;
		this.crud.onChange += this.handler;
	}
	
	public void detach()
	{
		this.crud.onChange -= this.handler;
	}
}
