// Stand-in for the Spine runtime (AtlasAsset, global namespace as in the older spine-unity): an atlas text file and
// the materials of its pages. GetAtlas reads the atlas once (until Reset); nothing is drawn.
using Spine;
using UnityEngine;

public class AtlasAsset : UnityEngine.Object
{
    public TextAsset atlasFile;
    public Material[] materials = new Material[0];

    private Atlas _atlas;

    public Atlas GetAtlas()
    {
        if (_atlas == null || _atlas.IsDisposed)
        {
            _atlas = new Atlas(atlasFile != null ? atlasFile.text : "");
        }
        return _atlas;
    }

    public void Reset()
    {
        if (_atlas != null)
        {
            _atlas.Dispose();
        }
        _atlas = null;
    }
}
