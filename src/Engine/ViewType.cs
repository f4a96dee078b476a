/*
 * Enumerates three view kinds; SlotMachine is the default, value 0.
 */
namespace Engine
{
    public enum ViewType
    {
        SlotMachine,
        SimpleSlot,
        TournamentBoard
    }
}
