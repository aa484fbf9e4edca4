using UnityEngine;

/// <summary>
/// Adds some additional goodies for your MonoBehaviours!
/// </summary>
/// <remarks>BetterBehaviours require a version of Unity greater than 4.6, or one which includes UI!</remarks>
public class BetterBehaviour : MonoBehaviour
{
}
