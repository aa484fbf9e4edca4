/*
 * Contract with one method, detach, which is lowercase unlike the methods of the other interfaces.
 */
using UnityEngine.Events;

public interface IListener
{
	void detach();
}
