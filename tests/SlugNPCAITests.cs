/*
 * Checks the slugpup AI the plugin adds: the list of upcoming path steps, the debug overlay that
 * draws them and the input, and the jumps chosen when moving. Paths are built by AddPath as
 * standard connections between listed tiles, and options are flipped within tests to compare the
 * new and old behaviour. The overlay test relies on GetUpcoming and TravelPreference together:
 * TravelPreference creates the assist once and later calls reuse it.
 */
using System.Linq;
using MoreSlugcats;
using UnityEngine;
using Xunit;

namespace BetterPups.Tests
{
    public class SlugNPCAITests : StartedPlugin
    {
        [Fact]
        public void UpcomingFollowsThePathForTenStepsAndStopsBeforeARepeat()
        {
            SlugNPCAI straight = Slugpup(0, 0);
            AddPath(straight, Enumerable.Range(0, 13).Select(x => (x, 0)).ToArray());
            // Twelve connections are available, but only the ten steps to x 1 through 10 are
            // returned.
            Assert.Equal(Enumerable.Range(1, 10).Select(x => new WorldCoordinate(0, x, 0, -1)), straight.GetUpcoming().Select(c => c.destinationCoord));
            SlugNPCAI looping = Slugpup(0, 0);
            AddPath(looping, (0, 0), (1, 0), (2, 0), (1, 0));
            // The third step leads back to (1, 0), already visited, so the list stops at two
            // steps.
            Assert.Equal(2, looping.GetUpcoming().Count);
            Assert.Null(Slugpup(0, 0).GetUpcoming());

            Options.SlugNPCNewAI.Value = false;
            // With the new AI off, only the next step is given.
            Assert.Single(straight.GetUpcoming());
        }

        [Fact]
        public void OverlayShowsTheUpcomingStepsAndTheInput()
        {
            Options.SlugNPCVisualize.Value = true;
            SlugNPCAI ai = Slugpup(2, 2);
            AddPath(ai, (2, 2), (3, 2), (4, 2), (5, 2));
            MovementConnection step = ai.GetUpcoming()[0];
            int stageChildren = Futile.stage.children.Count;
            ai.TravelPreference(step, new PathCost(1f, PathCost.Legality.Allowed));
            SlugNPCAI.PathingAssist assist = ai.pathingAssist;
            ai.TravelPreference(step, new PathCost(1f, PathCost.Legality.Allowed));
            Assert.Same(assist, ai.pathingAssist);
            // The overlay puts its 26 debug sprites, and nothing else, in the room's update list.
            Assert.Equal(26, ai.cat.room.updateList.Count);
            Assert.Equal(assist.dbsprts, ai.cat.room.updateList);
            // Three labels are added to the stage: behaviour type, follow closeness and told to
            // play.
            Assert.Equal(new[] { assist.behaviorType, assist.followCloseness, assist.toldToPlay }, Futile.stage.children.Skip(stageChildren));

            assist.VisualizeConnection();
            for (int i = 0; i < 10; i++)
            {
                Vector2 middle = ai.cat.room.MiddleOfTile(new WorldCoordinate(0, 3 + i, 2, -1));
                foreach (DebugSprite sprite in new[] { assist.dbsprts[3 + 2 * i], assist.dbsprts[4 + 2 * i] })
                {
                    // Sprite pairs from index 3 map to the ten upcoming slots; the path has three
                    // steps, so only the first three pairs show, each at its tile's middle.
                    Assert.Equal(i < 3, sprite.sprite.isVisible);
                    if (i < 3)
                    {
                        Assert.Equal(middle, sprite.pos);
                    }
                }
            }
            assist.dbsprts[2].pos = new Vector2(50f, 30f);
            assist.VisualizeInput(new Player.InputPackage { x = 1, y = 0, jmp = true });
            // Input x of 1 puts the input sprite 8 to the right of sprite 2.
            Assert.Equal(new Vector2(58f, 30f), assist.dbsprts[23].pos);
            // The three input sprites show x, y and jump: set, zero, set.
            Assert.Equal(new[] { true, false, true }, assist.dbsprts.Skip(23).Select(s => s.sprite.isVisible));

            Options.SlugNPCNewAI.Value = false;
            SlugNPCAI plain = Slugpup(2, 2);
            new SlugNPCAI.PathingAssist(plain.creature);
            // With the new AI off the assist adds no sprites to the room.
            Assert.Empty(plain.cat.room.updateList);
        }

        [Fact]
        public void MoveJumpsFromABeamTipUpToAPoleAbove()
        {
            foreach (bool newAI in new[] { true, false })
            {
                Options.SlugNPCNewAI.Value = newAI;
                SlugNPCAI ai = Slugpup(2, 2);
                // On a beam tip at (2, 2) with a vertical beam at (2, 5) and the destination
                // further up at (2, 8).
                ai.cat.room.Tiles[2, 2].verticalBeam = ai.cat.room.Tiles[2, 5].verticalBeam = true;
                ai.cat.animation = Player.AnimationIndex.BeamTip;
                ai.abstractAI.destination = new WorldCoordinate(0, 2, 8, -1);
                ai.Move();
                Assert.Equal((0, 1, true), (ai.cat.input[0].x, ai.cat.input[0].y, ai.cat.input[0].jmp));
                // Both AI modes give the same upward jump with pole catching.
                Assert.Equal((true, 0, true, 30, 100f, 30), (ai.jumping, ai.jumpDir, ai.catchPoles, ai.forceJump, ai.cat.jumpBoost, ai.cat.simulateHoldJumpButton));
            }
        }

        [Fact]
        public void MoveHopsToAPlatformBelowAtTheSideOnlyWhenAllowed()
        {
            foreach (bool jumpSide in new[] { true, false })
            {
                Options.SlugNPCJumpSide.Value = jumpSide;
                SlugNPCAI ai = Slugpup(2, 4);
                ai.cat.room.Tiles[2, 4].Terrain = Room.Tile.TerrainType.Solid;
                ai.abstractAI.destination = new WorldCoordinate(0, 5, 2, -1);
                ai.Move();
                // With side jumps off, every input and jump value stays zero.
                var expected = jumpSide ? (1, true, true, 1, 10, 6f, 5) : (0, false, false, 0, 0, 0f, 0);
                Assert.Equal(expected, (ai.cat.input[0].y, ai.cat.input[0].jmp, ai.jumping, ai.jumpDir, ai.forceJump, ai.cat.jumpBoost, ai.cat.simulateHoldJumpButton));
            }
        }
    }
}
