/*
 * The user's tournaments keyed by machine name, the user's player identity and a count of
 * tournaments played.
 */
using System.Collections.Generic;

namespace Engine
{
    public class TournamentCollection
    {
        public TournamentPlayer UserPlayer;
        public int TournamentsPlayed;
        public Dictionary<string, Tournament> Tournaments = new Dictionary<string, Tournament>();
    }
}
