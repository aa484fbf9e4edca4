/*
 * Dialog context with no members of its own beyond DialogContext.
 */
using UnityEngine;
using Foundation.Databinding.Model;

using AppData;
using static CommonObj;

public class DialogSortMembersViewModel : DialogContext
{
       
}
