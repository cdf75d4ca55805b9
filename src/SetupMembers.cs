/*
 * Plain property bag whose properties mirror MyData's adjustable settings, from the tournament
 * name and round timings to the sound, display and language flags. It has no logic of its own.
 */
namespace BridgeTimer
{
    public class SetupMembers
    {
        public string TournamentStored { get; set; }
        public int MinutesPerRoundStored { get; set; }
        public double TransitionTimeStored { get; set; }
        public int WarningTimeStored { get; set; }
        public int BoardsPerRoundStored { get; set; }
        public int RoundsStored { get; set; }
        public bool endRoundSound { get; set; }
        public bool showBoardParam { get; set; }
        public bool showRoundParam { get; set; }
        public bool showClockRoundParam { get; set; }
        public bool englishDisplay { get; set; }
    }
}
