/*
 * Subclasses the standard pather without adding behaviour. The constructor only forwards its
 * arguments.
 */
namespace BetterPups
{
    public class BetterPupsPather : StandardPather
    {

        public BetterPupsPather(ArtificialIntelligence AI, World world, AbstractCreature creature) : base(AI, world, creature)
        {
        }
    }
}
