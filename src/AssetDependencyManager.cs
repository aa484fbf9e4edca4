using System;
using System.Collections.Generic;
using AppData;
using BriteLix;

/// <summary>
/// For the skill-effect preview screen: knows which asset bundles each resource depends on (from
/// MasterResource.DependencyList) and whether they are all on the device. Asset bundles are not
/// loaded by this build (art is not part of it), so LoadAssetAsync gives null, which its caller
/// takes as "nothing to load".
/// </summary>
public class AssetDependencyManager : Singleton<AssetDependencyManager>
{
    private readonly Dictionary<string, List<string>> dependencies = new Dictionary<string, List<string>>();

    public bool IsInitialized { get; private set; }

    public void Initialize()
    {
        dependencies.Clear();
        var all = CRUDFactory.GetCRUDByModel<MasterResource>().GetListAll();
        if (all != null)
        {
            foreach (MasterResource resource in all)
            {
                if (resource == null || resource.DependencyList == null || resource.DependencyList.Count == 0)
                {
                    continue;
                }
                var ids = new List<string>();
                foreach (var dependency in resource.DependencyList)
                {
                    if (dependency != null && !string.IsNullOrEmpty(dependency.Id))
                    {
                        ids.Add(dependency.Id);
                    }
                }
                dependencies[resource.Id] = ids;
            }
        }
        IsInitialized = true;
    }

    /// <summary>
    /// Whether the resource and everything it depends on are downloaded.
    /// </summary>
    public bool IsAvailable(MasterResource resource)
    {
        if (resource == null || !PathHelper.MasterResourceExists(resource))
        {
            return false;
        }
        List<string> ids;
        if (dependencies.TryGetValue(resource.Id, out ids))
        {
            foreach (string id in ids)
            {
                if (!PathHelper.MasterResourceExists(id))
                {
                    return false;
                }
            }
        }
        return true;
    }

    public AssetBundleLoadAssetOperation LoadAssetAsync(MasterResource resource, Type type)
    {
        if (!IsInitialized || !IsAvailable(resource))
        {
            return null;
        }
        Logger.Log("AssetDependencyManager: asset bundles are not loaded by this build, " + resource.Id + " is skipped");
        return null;
    }
}
