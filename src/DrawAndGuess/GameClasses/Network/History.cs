using System.Collections.Generic;

namespace DrawAndGuess.GameClasses.Network
{
    /// <summary>
    /// The rounds of a game as StatisticsListener stores them: one [player, word] pair each.
    /// </summary>
    public class History : List<List<string>>
    {
    }
}
