using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Frees the meshes left behind once a battle's objects are gone: meshes that were built at run time
/// and shared between objects stay loaded after those objects are destroyed. ClearShareMesh destroys
/// every mesh that no mesh filter still uses.
/// </summary>
public static class ShareMeshClear
{
    public static void ClearShareMesh()
    {
        var used = new HashSet<Mesh>();
        foreach (MeshFilter filter in Resources.FindObjectsOfTypeAll<MeshFilter>())
        {
            if (filter != null && filter.sharedMesh != null)
            {
                used.Add(filter.sharedMesh);
            }
        }
        foreach (Mesh mesh in Resources.FindObjectsOfTypeAll<Mesh>())
        {
            if (mesh != null && !used.Contains(mesh))
            {
                Object.Destroy(mesh);
            }
        }
    }
}
