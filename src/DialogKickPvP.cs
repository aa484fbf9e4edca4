/*
 * Notice dialog whose OK closes it and returns the same arguments it was opened with.
 */
using UnityEngine;
using UI;

[BasicView]
public class DialogKickPvP : DialogTimeScaleContext {

    private object[] _args;

	public DialogKickPvP() 
	{
	
	}
	
	public override void PassParams (params object[] args)
	{
		base.PassParams(args);

        _args = args;
	}
	
	public void OnOK()
	{
		DialogCallBack (DialogResult.Close, _args);
	}
	
}
