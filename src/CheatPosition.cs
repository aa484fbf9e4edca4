/*
 * A MonoBehaviour component that defines no fields or methods.
 */
using UnityEngine;

public class CheatPosition : MonoBehaviour
{
}
