// Stand-in for the Spine runtime (SkeletonDataAsset, global namespace as in the older spine-unity; also reached
// through `using Spine.Unity;`): the asset that holds a skeleton's JSON and its atlases. Its SkeletonData is read from
// skeletonJSON when it is JSON (skeleton width/height, bone and slot names); otherwise the data is empty.
using System;
using System.Text.Json;
using Spine;
using UnityEngine;

public class SkeletonDataAsset : UnityEngine.Object
{
    public AtlasAsset[] atlasAssets = new AtlasAsset[0];
    public TextAsset skeletonJSON;
    public float scale = 0.01f;

    private SkeletonData _data;

    /// <summary>Reads the skeleton data now instead of on first use.</summary>
    public void Preload()
    {
        GetSkeletonData(true);
    }

    /// <summary>Parses the skeleton data (may run off the main thread); later uses take the parsed data.</summary>
    public void LoadSkeleton()
    {
        GetSkeletonData(true);
    }

    /// <summary>Forgets the data read so far; the next use reads it again.</summary>
    public void Reset()
    {
        _data = null;
    }

    public SkeletonData GetSkeletonData(bool quiet)
    {
        SkeletonData cached = _data;
        if (cached != null)
        {
            return cached;
        }
        SkeletonData data = new SkeletonData { Name = name };
        string text = skeletonJSON != null ? skeletonJSON.text : null;
        if (!string.IsNullOrEmpty(text) && text.TrimStart().StartsWith("{", StringComparison.Ordinal))
        {
            try
            {
                ReadJson(text, data);
            }
            catch (Exception e)
            {
                if (!quiet)
                {
                    Debug.LogError("Error reading skeleton JSON of " + name + ": " + e.Message);
                }
            }
        }
        _data = data;
        return _data;
    }

    private static void ReadJson(string text, SkeletonData data)
    {
        using (JsonDocument doc = JsonDocument.Parse(text))
        {
            JsonElement root = doc.RootElement;
            JsonElement e;
            if (root.TryGetProperty("skeleton", out e) && e.ValueKind == JsonValueKind.Object)
            {
                JsonElement v;
                if (e.TryGetProperty("width", out v) && v.ValueKind == JsonValueKind.Number) data.Width = v.GetSingle();
                if (e.TryGetProperty("height", out v) && v.ValueKind == JsonValueKind.Number) data.Height = v.GetSingle();
            }
            if (root.TryGetProperty("bones", out e) && e.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement b in e.EnumerateArray())
                {
                    data.Bones.Add(new BoneData { Name = Str(b, "name") });
                }
            }
            if (root.TryGetProperty("slots", out e) && e.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement s in e.EnumerateArray())
                {
                    data.Slots.Add(new SlotData { Name = Str(s, "name"), BoneName = Str(s, "bone"), AttachmentName = Str(s, "attachment") });
                }
            }
        }
    }

    private static string Str(JsonElement e, string property)
    {
        JsonElement v;
        return e.ValueKind == JsonValueKind.Object && e.TryGetProperty(property, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
    }
}
