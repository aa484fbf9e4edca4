/*
 * Each Update sets its GameObject's active state to match isProduct.
 */
using UnityEngine;
public class EnableDefine : MonoBehaviour
{
	public bool isProduct;
	public bool isBeta;
	public bool isTest;
	public bool iDev;
	void Update()
	{
		var enabled = false;
		enabled = isProduct;
		gameObject.SetActive(enabled);
	}
}
