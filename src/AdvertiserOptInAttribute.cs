/*
 * Empty Unity property attribute that carries no data and only marks a field.
 */
using UnityEngine;

public class AdvertiserOptInAttribute : PropertyAttribute
{
}
