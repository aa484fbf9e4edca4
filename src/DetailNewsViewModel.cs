/*
 * A bindable behaviour that declares no members of its own.
 */
using Foundation.Databinding.Model;
using UnityEngine;
using UnityEngine.UI;

public class DetailNewsViewModel : ObservableBehaviour
{
}
