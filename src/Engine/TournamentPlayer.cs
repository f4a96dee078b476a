/*
 * A tournament player's name and IDs; DeepCopy is a memberwise copy, and the fields are immutable
 * strings.
 */
namespace Engine
{
    public class TournamentPlayer
    {
        public string Name;
        public string FacebookId;
        public string GameId;

        public TournamentPlayer DeepCopy()
        {
            return (TournamentPlayer)MemberwiseClone();
        }
    }
}
