using AppData;

/// <summary>
/// CRUD listener, get notification if the CRUD model has changed
/// </summary>
public class Listener<T>: IListener where T : BaseModel, UserModel, new(){

	private UserCRUD<T> crud;

	private CRUDOnChange<T> handler;

	/// <summary>
	/// Subscribes to the model's CRUD onChange at construction; call detach to unsubscribe, since
	/// the CRUD keeps a reference to the handler.
	/// </summary>
	public Listener (CRUDOnChange<T> crudOnChange){
		// The cast assumes the factory returns a UserCRUD for T; any other CRUD type throws
		// InvalidCastException here.
		this.crud = (UserCRUD<T>)CRUDFactory.GetCRUDByModel<T>();
		this.handler = crudOnChange;
		this.crud.onChange += this.handler;
	}

	/// <summary>
	/// Removes the same delegate instance that was added, so the unsubscribe matches the
	/// subscription.
	/// </summary>
	public void detach(){
		this.crud.onChange -= this.handler;
	}
}

/// <summary>
/// Scene context listener, get notification if SceneContext has changed
/// </summary>
public class SceneContextListener: IListener {
	private SceneContextChange handler;
	/// <summary>
	/// Subscribes at construction; detach must be called to stop receiving scene context changes.
	/// </summary>
	public SceneContextListener(SceneContextChange sceneContextChange){
		this.handler = sceneContextChange;
		SceneManager.Instance.OnSceneContextChange += this.handler;
	}

	public void detach(){
		SceneManager.Instance.OnSceneContextChange -= this.handler;
	}
}

/// <summary>
/// Dialog context listener, get notification if DialogContext has changed
/// </summary>
public class DialogContextListener: IListener {
	private DialogContextChange handler;
	/// <summary>
	/// Subscribes at construction; detach must be called to stop receiving dialog context changes.
	/// </summary>
	public DialogContextListener(DialogContextChange dialogContextChange){
		this.handler = dialogContextChange;
		SceneManager.Instance.OnDialogContextChange += this.handler;
	}

	public void detach(){
		SceneManager.Instance.OnDialogContextChange -= this.handler;
	}
}

/// <summary>
/// Custom event listener, get notification if a custom event is raised
/// </summary>
public class CustomEventListener: IListener {
	private CustomEvent handler;
	/// <summary>
	/// Subscribes at construction; detach must be called to stop receiving custom events.
	/// </summary>
	public CustomEventListener(CustomEvent customEvent){
		this.handler = customEvent;
		SceneManager.Instance.OnCustomEvent += this.handler;
	}

	public void detach(){
		SceneManager.Instance.OnCustomEvent -= this.handler;
	}
}
