/*
 * Test component whose RPC method logs the message's NetworkViewTest field.
 */
#pragma warning disable 0414

using UnityEngine;

namespace Battle
{
	public class NetworkviewTest : MonoBehaviour
	{
		public NetworkView netWorkView;

		// Use this for initialization
		void Start()
		{

		}

		public void RPC(GameProto.Message msg)
		{
			Logger.Log(msg.NetworkViewTest);
		}
	}
}
