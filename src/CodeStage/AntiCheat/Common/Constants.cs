namespace CodeStage.AntiCheat.Common
{
    /// <summary>
    /// AntiCheat Toolkit constant values.
    /// </summary>
    internal class Constants
    {
        /// <summary>
        /// Used as a first part of "Debug.Log" messages.
        /// </summary>
        internal const string LOG_PREFIX = "[ACTk] ";
    }
}
