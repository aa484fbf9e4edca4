/*
 * Reuses ArenaConfig's settings and parsing unchanged, as a separate type.
 */
using MiniJSON;
using static CommonObj;

namespace AppData
{
    public class ArenaOfflineConfig : ArenaConfig, ConfigSerialzer
    {
    }
}
