/*
 * Empty MonoBehaviour in the BriteLix namespace that adds no fields or behaviour.
 */
using UnityEngine;

namespace BriteLix
{
    public class AbstractController : MonoBehaviour
    {
    }
}
