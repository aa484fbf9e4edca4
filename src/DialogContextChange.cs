/// <summary>
/// Handlers get the context that changed together with its new status value.
/// </summary>
public delegate void DialogContextChange(ContextEnum sceneContext, BaseContext.ContextStatus contextStatus);
