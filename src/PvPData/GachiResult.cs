/*
 * Carries one member's match outcome as settable properties, giving star, rank and legend-rank
 * values from before and after, alongside the win count and the bonus and master flags.
 */
namespace PvPData
{
    public class GachiResult
    {
        public GachiResult()
        {
        }

        public string MemId { get; set; }
        
        public int Win { get; set; }
        
        public int OldStar { get; set; }

        public int OldRank { get; set; }

        public int OldLegendRank { get; set; }

        public int NewStar { get; set; }

        public int NewRank { get; set; }

        public int NewLegendRank { get; set; }

        public bool IsBonus { get; set; }

        public bool IsMaster { get; set; }
    }
}
