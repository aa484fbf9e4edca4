namespace Battle
{
    /// <summary>
    /// Holds what a spin landed on: the result kind plus the skill and the character it belongs to.
    /// </summary>
    public class RouletteResult
    {
        public RouletteResult()
        {
        }

        public RouletteResultType ResultType { get; set; }
        public Skill Skill { get; set; }
        public Character Character { get; set; }
    }
}
