/*
 * A component that declares no members of its own.
 */
using UnityEngine;
using Foundation;

public class UGuiCheat : MonoBehaviour
{
}
