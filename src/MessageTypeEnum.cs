/// <summary>
/// NONE at 0, then four message formats from HTML to TEXT_MESH_PRO.
/// </summary>
public enum MessageTypeEnum
{
    NONE,
    HTML,
    STATIC_HTML,
    ASSET_BUNDLE,
    TEXT_MESH_PRO
}
