using Menu.Remix.MixedUI;
using MoreSlugcats;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BetterPups.Tests
{
    // The plugin as the loader and the game start it, once: its hooks are process-wide.
    // Every test starts from the options' defaults.
    public abstract class StartedPlugin
    {
        protected static readonly BetterPupsCore Plugin;

        static StartedPlugin()
        {
            Plugin = new BetterPupsCore();
            Plugin.OnEnable();
            new RainWorld().OnModsInit();
        }

        protected StartedPlugin()
        {
            foreach (Configurable<bool> option in new[] { Options.SlugNPCAvoidShortcut, Options.SlugNPCPoleJumpUp, Options.SlugNPCJumpSide, Options.SlugNPCNewAI, Options.SlugNPCVisualize })
            {
                option.Value = option.defaultValue;
            }
        }

        protected static BetterPupsOptions Options => (BetterPupsOptions)MachineConnector.GetRegisteredOI("modmaker.betterpups");

        // A slugpup at (x, y) of an empty room, with its AI.
        protected static SlugNPCAI Slugpup(int x, int y)
        {
            var creature = new AbstractCreature(new CreatureTemplate(CreatureTemplate.Type.Slugcat), new WorldCoordinate(0, x, y, -1), new AbstractRoom(new AbstractRoomNode[0], new Room(20, 20)));
            return new SlugNPCAI(creature, new World(0, creature.Room));
        }

        // Adds a path through the given tiles to the slugpup's path finder.
        protected static void AddPath(SlugNPCAI ai, params (int x, int y)[] tiles)
        {
            for (int i = 0; i + 1 < tiles.Length; i++)
            {
                var start = new WorldCoordinate(0, tiles[i].x, tiles[i].y, -1);
                ai.pathFinder.AITileAtWorldCoordinate(start).outgoingPaths.Add(new MovementConnection(MovementConnection.MovementType.Standard, start, new WorldCoordinate(0, tiles[i + 1].x, tiles[i + 1].y, -1), 1));
            }
        }
    }
}
