/*
 * Stores one carousel item's 3D position and ring angle between spins.
 */
using UnityEngine;

public class HolderProperties : MonoBehaviour {

        public float xpos3D;
        public float ypos3D;
        public float zpos3D;

        public float currentAngle;
}
