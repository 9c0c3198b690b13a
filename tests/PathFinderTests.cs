/*
 * Checks slugcat pathfinding with the plugin started once by StartedPlugin, each test building its
 * own rooms, creatures and path finders. One test runs world setup over two abstract rooms and
 * checks which side exits are linked by side-highway connections. The others check the
 * reachable-neighbour search on beams, the cost and legality of an upward connection into a beam,
 * and when a double reach up is allowed. Tests change room tiles in place and assert again, so the
 * order of steps within a test matters.
 */
using System.Linq;
using MoreSlugcats;
using Xunit;

namespace BetterPups.Tests
{
    public class PathFinderTests : StartedPlugin
    {
        [Fact]
        public void SetUpWorldLinksEverySideExitToEveryOtherForSlugcats()
        {
            var sideExit = AbstractRoomNode.Type.SideExit;
            // The first room has a side exit, a plain exit and a realized 5 by 5 room; the second
            // has two side exits and no realized room.
            var rooms = new[]
            {
                new AbstractRoom(new[] { new AbstractRoomNode(sideExit), new AbstractRoomNode(AbstractRoomNode.Type.Exit) }, new Room(5, 5)),
                new AbstractRoom(new[] { new AbstractRoomNode(sideExit), new AbstractRoomNode(sideExit) }, null),
            };
            // The side-exit coordinates below use rooms 3 and 4, so the rooms are numbered from
            // the 3 passed here.
            var world = new World(3, rooms);
            PathFinder SetUp(CreatureTemplate template)
            {
                var pather = new StandardPather(null, world, new AbstractCreature(template, new WorldCoordinate(3, 1, 1, -1), rooms[0]));
                pather.SetUpWorld();
                return pather;
            }
            var slugcat = new CreatureTemplate(CreatureTemplate.Type.Slugcat);
            // Giving the template an allowed SideHighway resistance is what lets the side exits
            // link; the default template further down shows no links without it.
            slugcat.pathingResistances[MovementConnection.MovementType.SideHighway] = new PathCost(1f, PathCost.Legality.Allowed);

            PathFinder linked = SetUp(slugcat);
            // Four tiles, one per abstract node, so the plain exit gets a tile too, but it has no
            // links: 3 side exits times 2 outgoing plus 2 incoming gives the 12 links counted
            // below.
            Assert.Equal(4, linked.aiTiles.Count);
            var sideExits = new[] { new WorldCoordinate(3, -1, -1, 0), new WorldCoordinate(4, -1, -1, 0), new WorldCoordinate(4, -1, -1, 1) };
            foreach (WorldCoordinate a in sideExits)
            {
                // Each side exit links to the other two in both directions, in node order.
                Assert.Equal(sideExits.Where(b => b != a), linked.aiTiles[a].outgoingPaths.Select(c => c.destinationCoord));
                Assert.Equal(sideExits.Where(b => b != a), linked.aiTiles[a].incomingPaths.Select(c => c.startCoord));
            }
            var links = linked.aiTiles.Values.SelectMany(t => t.outgoingPaths.Concat(t.incomingPaths)).ToList();
            Assert.Equal(12, links.Count);
            // Every link, in either list, is a side highway whose distance is the world's
            // side-highway distance between its end nodes.
            Assert.All(links, c => Assert.Equal((MovementConnection.MovementType.SideHighway, world.SideHighwayDistanceBetweenNodes(c.startCoord, c.destinationCoord)), (c.type, c.distance)));

            PathFinder notAllowed = SetUp(new CreatureTemplate(CreatureTemplate.Type.Slugcat));
            Assert.Equal(4, notAllowed.aiTiles.Count);
            Assert.All(notAllowed.aiTiles.Values, t => Assert.Empty(t.outgoingPaths.Concat(t.incomingPaths)));
            // A creature type other than Slugcat gets no tiles at all, not just unlinked ones.
            Assert.Empty(SetUp(new CreatureTemplate(new CreatureTemplate.Type("Other"))).aiTiles);
        }

        [Fact]
        public void ReachableNeighbourOfABeamIsTheFirstBeamTileAbove()
        {
            SlugNPCAI ai = Slugpup(2, 2);
            Room room = ai.pathFinder.realizedRoom;
            var onBeam = new WorldCoordinate(0, 2, 2, -1);
            room.Tiles[2, 2].verticalBeam = true;
            // A beam tile with no beam above it is its own reachable neighbour.
            Assert.Equal(onBeam, ai.pathFinder.FindReachableNeighbourIfPossible(onBeam));

            room.Tiles[2, 5].horizontalBeam = true;
            // The horizontal beam at (2, 5) is returned even though (2, 3) and (2, 4) hold no beam
            // between.
            Assert.Equal(new WorldCoordinate(0, 2, 5, -1), ai.pathFinder.FindReachableNeighbourIfPossible(onBeam));
            var offBeam = new WorldCoordinate(0, 2, 3, -1);
            // A start that is not on a beam comes back unchanged, whatever lies above.
            Assert.Equal(offBeam, ai.pathFinder.FindReachableNeighbourIfPossible(offBeam));
        }

        [Fact]
        public void UpwardConnectionIntoABeamThroughAirCostsHundredPerTile()
        {
            SlugNPCAI ai = Slugpup(2, 1);
            Room room = ai.pathFinder.realizedRoom;
            room.Tiles[2, 4].verticalBeam = true;
            var start = new PathFinder.PathingCell(new WorldCoordinate(0, 2, 1, -1));
            var goal = new PathFinder.PathingCell(new WorldCoordinate(0, 2, 4, -1));
            // Three tiles straight up, from (2, 1) to the beam at (2, 4).
            var up = new MovementConnection(MovementConnection.MovementType.Standard, start.worldCoordinate, goal.worldCoordinate, 3);

            PathCost cost = ai.pathFinder.CheckConnectionCost(start, goal, up, false);
            // 3 tiles at 100 each gives the 300.
            Assert.Equal((300f, PathCost.Legality.Allowed), (cost.resistance, cost.legality));
            var other = new StandardPather(null, null, new AbstractCreature(new CreatureTemplate(new CreatureTemplate.Type("Other")), start.worldCoordinate, ai.creature.Room));
            Assert.Equal(PathCost.Legality.Unallowed, other.CheckConnectionCost(start, goal, up, false).legality);
            // A solid start tile makes the connection unallowed; it is reset to air before the
            // next check.
            room.Tiles[2, 1].Terrain = Room.Tile.TerrainType.Solid;
            Assert.Equal(PathCost.Legality.Unallowed, ai.pathFinder.CheckConnectionCost(start, goal, up, false).legality);
            room.Tiles[2, 1].Terrain = Room.Tile.TerrainType.Air;
            // With no beam at the goal the same connection is unallowed.
            room.Tiles[2, 4].verticalBeam = false;
            Assert.Equal(PathCost.Legality.Unallowed, ai.pathFinder.CheckConnectionCost(start, goal, up, false).legality);
        }

        [Fact]
        public void DoubleReachUpIsRefusedWhenATileAboveIsOpen()
        {
            var room = new Room(5, 8);
            var map = new AImap(room);
            var template = new CreatureTemplate(CreatureTemplate.Type.Slugcat);
            var reach = new MovementConnection(MovementConnection.MovementType.DoubleReachUp, new WorldCoordinate(0, 2, 1, -1), new WorldCoordinate(0, 2, 6, -1), 5);
            // Solid tiles at y 2 to 4 leave (2, 5) open below the destination at y 6, so the reach
            // is refused.
            for (int y = 2; y < 5; y++)
            {
                room.Tiles[2, y].Terrain = Room.Tile.TerrainType.Solid;
            }
            Assert.False(map.IsConnectionAllowedForCreature(reach, template));

            room.Tiles[2, 5].Terrain = Room.Tile.TerrainType.Solid;
            // Once every tile from y 2 to 5 is solid, the reach is allowed.
            Assert.True(map.IsConnectionAllowedForCreature(reach, template));
            // Only the DoubleReachUp type gets this allowance; a Standard connection over the same
            // tiles is refused.
            Assert.False(map.IsConnectionAllowedForCreature(new MovementConnection(MovementConnection.MovementType.Standard, reach.startCoord, reach.destinationCoord, 5), template));
        }
    }
}
