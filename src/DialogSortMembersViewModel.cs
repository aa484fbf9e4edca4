using UnityEngine;
using Foundation.Databinding.Middle;
using Foundation.Databinding.Extension;
using Foundation.BeNaturalScrollRect;
using Foundation.Databinding.Model;

using AppData;
using CommonObj;

/// <summary>
/// Has no behaviour of its own; everything comes from DialogContext.
/// </summary>
public class DialogSortMembersViewModel : DialogContext
{
       
}
