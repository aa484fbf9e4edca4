/*
 * Exposes one untyped data instance that can be both read and written.
 */
using UnityEngine.UI; 
using Foundation.Databinding;

public interface IBinding {
	object DataInstance {
		get;
		set;
	}
} 
