/*
 * Shared enums for priority and step state, and a struct pairing a found flag with a message.
 */
namespace App
{
    /// <summary>
    /// Values run from 0 for Lowest to 4 for Highest, so higher priorities compare greater.
    /// </summary>
    internal enum PriorityLevel
    {
        Lowest,
        Low,
        Normal,
        High,
        Highest
    }

    internal enum StepState
    {
        Idle,
        Running,
        Paused,
        Done
    }

    public struct LookupResult
    {
        public bool Found;
        public string Message;
    }
}
