/*
 * Holds one contract: implementers take a flag through Pause.
 */
namespace LANNEREL
{
    public interface Pausible
    {
        void Pause(bool pause);
    }
}
