/*
 * Patches the game through On and IL hooks to change how slugcat NPCs path and move, with several
 * of the changes switched by the options object. When a slugcat path finder sets up its world, its
 * side exits are linked by side-highway connections. Its neighbour lookups and connection costs
 * then favour beams straight above, and a double reach up is refused when accessible tiles lie
 * above its start. During pathing, the travel-preference hook demotes NPC shortcut transport and
 * stores the creature's position in prevcoord; the move hook compares that with the current tile
 * to treat an unchanged tile as stalled, and it sets jump and climb inputs when the AI has no
 * path. A debug view builds sprites in the pathing-assist constructor, and VisualizeConnection and
 * VisualizeInput place them using the path steps from GetUpcoming.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using MonoMod.Cil;
using Mono.Cecil.Cil;
using UnityEngine;
using RWCustom;
using MoreSlugcats;

namespace BetterPups;

/// <summary>
/// The GUID given here is the same ID under which the options interface is registered during mods
/// init.
/// </summary>
[BepInPlugin("modmaker.betterpups", "betterpups", "0.1.1")]
public class BetterPupsCore : BaseUnityPlugin
{
    /// <summary>
    /// Option values are read through .Value inside each hooked call, so a toggle applies from the
    /// next call; the shortcut toggle used by the IL edit is read only when that manipulator runs.
    /// </summary>
    private BetterPupsOptions Options;
    /// <summary>
    /// Set once the IL hook, options interface and enum values are registered, so a repeated mods
    /// init registers none of them twice.
    /// </summary>
    private bool IsInit;
    /// <summary>
    /// Written by the travel-preference hook with the creature's position and compared in the move
    /// hook to spot an NPC whose tile has not changed; it is a single field shared by every NPC
    /// these hooks handle.
    /// </summary>
    private WorldCoordinate prevcoord;
    /// <summary>
    /// Holds the world of the most recent slugcat path finder that was set up.
    /// </summary>
    private World world = null;
    private bool visualizing = false;

    /// <summary>
    /// Builds the options object with the plugin's logger; a failure is logged and rethrown so it
    /// reaches the loader instead of leaving the plugin running with Options unset.
    /// </summary>
    public BetterPupsCore()
    {
        try
        {
            Options = new BetterPupsOptions(this, Logger);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex);
            throw;
        }
    }

    /// <summary>
    /// Registers the On hooks as soon as the plugin is enabled; the IL edit of
    /// Player.MovementUpdate is attached later, during mods init.
    /// </summary>
    public void OnEnable()
    {
        On.RainWorld.OnModsInit += RainWorldOnOnModsInit;
        On.MoreSlugcats.SlugNPCAI.Move += SlugNPCAIMove;
        On.MoreSlugcats.SlugNPCAI.TravelPreference += SlugNPCAITravelPreference;
        On.MoreSlugcats.SlugNPCAI.GetUpcoming += SlugNPCAIUpcoming;
        On.MoreSlugcats.SlugNPCAI.PathingAssist.ctor += SlugNPCAIPathingAssist;
        On.MoreSlugcats.SlugNPCAI.PathingAssist.VisualizeConnection += SlugNPCAIVisualizeConnection;
        On.MoreSlugcats.SlugNPCAI.PathingAssist.VisualizeInput += SlugNPCAIVisualizeInput;
        On.PathFinder.FindReachableNeighbourIfPossible += SlugNPCAIFindReachableNeighbour;
        On.PathFinder.CheckConnectionCost += SlugNPCAICheckConnectionCost;
        On.PathFinder.SetUpWorld += SlugNPCAISetUpWorld;
        On.AImap.IsConnectionAllowedForCreature += SlugNPCAIIsConnectionAllowed;
    }

    /// <summary>
    /// Removes the custom movement connection enum values that mods init registered.
    /// </summary>
    public void OnDisable()
    {
        BetterPupsModdedEnums.MovementConnectionType.UnregisterValues();
    }

    /// <summary>
    /// With the new AI option off, the stock constructor runs. Otherwise it is replaced by building
    /// 26 debug sprites in the NPC's current realized room: indices 0 to 2 are single markers, 3 to
    /// 22 are ten pairs for upcoming path tiles, and 23 to 25 show held input. The three text
    /// labels go straight onto the Futile stage. The room is dereferenced throughout, so
    /// slug.Room.realizedRoom must be non-null here.
    /// </summary>
    public void SlugNPCAIPathingAssist(On.MoreSlugcats.SlugNPCAI.PathingAssist.orig_ctor orig,MoreSlugcats.SlugNPCAI.PathingAssist self,AbstractCreature slug)
    {
        if (!Options.SlugNPCNewAI.Value)
        {
            orig(self, slug);
            return;
        }
        self.slug = slug;
        // The random colour is shared by sprites 0 and 2 and by the larger sprite of each path
        // pair, so each NPC's markers share one colour.
        self.color = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f));
        self.behaviorType = new FLabel(Custom.GetFont(), "NULL");
        self.behaviorType.color = new Color(1f, 1f, 1f);
        self.followCloseness = new FLabel(Custom.GetFont(), "NULL");
        self.followCloseness.color = new Color(1f, 1f, 1f);
        self.toldToPlay = new FLabel(Custom.GetFont(), "NULL");
        self.toldToPlay.color = new Color(1f, 1f, 1f);
        self.dbsprts = new DebugSprite[26];
        self.dbsprts[0] = new DebugSprite(default(Vector2), new FSprite("pixel", true), slug.Room.realizedRoom);
        self.dbsprts[0].sprite.scale = 14f;
        self.dbsprts[0].sprite.color = self.color;
        self.dbsprts[1] = new DebugSprite(default(Vector2), new FSprite("pixel", true), slug.Room.realizedRoom);
        self.dbsprts[1].sprite.scale = 10f;
        self.dbsprts[1].sprite.color = new Color(0f, 0f, 1f);
        self.dbsprts[2] = new DebugSprite(default(Vector2), new FSprite("pixel", true), slug.Room.realizedRoom);
        self.dbsprts[2].sprite.scale = 6f;
        self.dbsprts[2].sprite.color = self.color;
        // Pair i occupies slots 3 + 2i and 4 + 2i; for i = 9 that is 21 and 22, leaving 23 to 25
        // for the input loop below. Each pair is a larger sprite in the NPC colour plus a smaller
        // green one.
        for (int i = 0; i < 10; i++)
        {
            self.dbsprts[3 + i * 2] = new DebugSprite(default(Vector2), new FSprite("pixel", true), slug.Room.realizedRoom);
            self.dbsprts[3 + i * 2].sprite.scale = 8f;
            self.dbsprts[3 + i * 2].sprite.color = self.color;
            self.dbsprts[3 + i * 2 + 1] = new DebugSprite(default(Vector2), new FSprite("pixel", true), slug.Room.realizedRoom);
            self.dbsprts[3 + i * 2 + 1].sprite.scale = 6f;
            self.dbsprts[3 + i * 2 + 1].sprite.color = new Color(0f, 1f, 0f);
        }
        for (int i = 0; i < 3; i++)
        {
            self.dbsprts[23 + i] = new DebugSprite(default(Vector2), new FSprite("pixel", true), slug.Room.realizedRoom);
            self.dbsprts[23 + i].sprite.scale = 4f;
            self.dbsprts[23 + i].sprite.color = new Color(1f, 1f, 1f);
        }
        // Every sprite, including the input markers, is added to the same room object list.
        for (int j = 0; j < self.dbsprts.Length; j++)
        {
            slug.Room.realizedRoom.AddObject(self.dbsprts[j]);
        }
        Futile.stage.AddChild(self.behaviorType);
        Futile.stage.AddChild(self.followCloseness);
        Futile.stage.AddChild(self.toldToPlay);
        // The AI link is set last; the visualize methods read self.AI, and the cast gives null if
        // RealAI is not a SlugNPCAI.
        self.AI = slug.abstractAI.RealAI as SlugNPCAI;
    }

    /// <summary>
    /// Places three small white sprites around sprite 2 from the NPC's input. Sprite 23 moves
    /// sideways by input.x times 8 and sprite 24 up or down by input.y times 8, each hidden when
    /// that axis is zero. Sprite 25 sits on sprite 2 and shows only while jump is held. For input.x
    /// = -1, sprite 23 is 8 units left of sprite 2.
    /// </summary>
    public void SlugNPCAIVisualizeInput(On.MoreSlugcats.SlugNPCAI.PathingAssist.orig_VisualizeInput orig, MoreSlugcats.SlugNPCAI.PathingAssist self, Player.InputPackage input)
    {
        if (!Options.SlugNPCNewAI.Value)
        {
            orig(self, input);
            return;
        }
        self.dbsprts[23].pos = self.dbsprts[2].pos + new Vector2(input.x * 8, 0f);
        self.dbsprts[23].sprite.isVisible = input.x != 0;
        self.dbsprts[24].pos = self.dbsprts[2].pos + new Vector2(0f, input.y * 8);
        self.dbsprts[24].sprite.isVisible = input.y != 0;
        self.dbsprts[25].pos = self.dbsprts[2].pos;
        self.dbsprts[25].sprite.isVisible = input.jmp;
    }

    public void SlugNPCAISetUpWorld(On.PathFinder.orig_SetUpWorld orig,PathFinder self)
    {
        orig(self);
        // After the stock setup, only path finders for the Slugcat template are changed.
        if (self.creature.creatureTemplate.type == CreatureTemplate.Type.Slugcat)
        {
            List<WorldCoordinate> sidetiles = new List<WorldCoordinate>();
            // The world being set up is the path finder's own. The loop runs over the world's
            // room range, starting at firstRoomIndex, and uses i + firstRoomIndex as the room index.
            world = self.world;
            for (int i = 0; i < world.NumberOfRooms; i++)
            {
                for (int j = 0; j < world.GetAbstractRoom(i + world.firstRoomIndex).nodes.Length; j++)
                {
                    // Each node of every room is connected again through ConnectAITile for this
                    // path finder.
                    self.ConnectAITile(i + world.firstRoomIndex, j);
                    // Side exits are gathered only when the template allows side-highway movement;
                    // otherwise sidetiles stays empty and no highway links are added.
                    if (self.creature.creatureTemplate.ConnectionResistance(MovementConnection.MovementType.SideHighway).Allowed)
                    {
                        if (world.GetAbstractRoom(i + world.firstRoomIndex).nodes[j].type == AbstractRoomNode.Type.SideExit)
                        {
                            // The -1, -1 coordinate identifies the node by room and node index j
                            // rather than by a tile position.
                            sidetiles.Add(new WorldCoordinate(i + world.firstRoomIndex, -1, -1, j));
                        }
                    }
                }
            }
            // Links every side exit to every other one in both directions, skipping self-links.
            // With 3 side exits, each gets 2 outgoing and 2 incoming SideHighway connections, 6 of
            // each in total. The world is asked for the distance separately for each direction.
            for (int j = 0; j < sidetiles.Count; j++)
            {
                for (int k = 0; k < sidetiles.Count; k++)
                {
                    if (j == k)
                    {
                        continue;
                    }
                    self.AITileAtWorldCoordinate(sidetiles[j]).outgoingPaths.Add(new MovementConnection(MovementConnection.MovementType.SideHighway, sidetiles[j], sidetiles[k], world.SideHighwayDistanceBetweenNodes(sidetiles[j], sidetiles[k])));
                    self.AITileAtWorldCoordinate(sidetiles[j]).incomingPaths.Add(new MovementConnection(MovementConnection.MovementType.SideHighway, sidetiles[k], sidetiles[j], world.SideHighwayDistanceBetweenNodes(sidetiles[k], sidetiles[j])));
                }
            }
        }
    }

    /// <summary>
    /// With the new AI on, follows the path finder step by step from the creature's position and
    /// returns up to 10 connections in order, or null if there is no first step. Each next step
    /// starts at the previous step's destination. The walk stops early when FollowPath gives null
    /// or when a step leads to a destination already listed. So a path from A to B, back to A and
    /// on to B again yields only the steps to B and A.
    /// </summary>
    public List<MovementConnection> SlugNPCAIUpcoming(On.MoreSlugcats.SlugNPCAI.orig_GetUpcoming orig,SlugNPCAI self)
    {
        if (!Options.SlugNPCNewAI.Value)
        {
            return orig(self);
        }
        MovementConnection movementConnection = (self.pathFinder as StandardPather).FollowPath(self.creature.pos, false);
        if (movementConnection != null)
        {
            List<MovementConnection> list = new List<MovementConnection>();
            for (int i = 0; i < 10; i++)
            {
                if (movementConnection == null)
                {
                    break;
                }
                list.Add(movementConnection);
                movementConnection = (self.pathFinder as StandardPather).FollowPath(movementConnection.destinationCoord, false);
                // Compares the candidate's destination with every destination already listed,
                // including the step just added, and drops the candidate on the first match.
                for (int j = 0; j < list.Count; j++)
                {
                    if (movementConnection == null)
                    {
                        break;
                    }
                    if (list[j].destinationCoord == movementConnection.destinationCoord)
                    {
                        movementConnection = null;
                    }
                }
                if (movementConnection == null)
                {
                    break;
                }
            }
            return list;
        }
        return null;
    }

    /// <summary>
    /// With the new AI on, shows the first ten connections from GetUpcoming at the middle of each
    /// destination tile, using sprite pairs 3 to 22. Pairs beyond the list's length are hidden, and
    /// all ten are hidden when the list is null. GetUpcoming here goes through the hook above.
    /// </summary>
    public void SlugNPCAIVisualizeConnection(On.MoreSlugcats.SlugNPCAI.PathingAssist.orig_VisualizeConnection orig, MoreSlugcats.SlugNPCAI.PathingAssist self)
    {
        if (!Options.SlugNPCNewAI.Value)
        {
            orig(self);
            return;
        }
        List<MovementConnection> list = self.AI.GetUpcoming();
        for (int i = 0; i < 10; i++)
        {
            if (list != null && list.Count > i)
            {
                self.dbsprts[3 + i * 2].sprite.isVisible = true;
                self.dbsprts[3 + i * 2 + 1].sprite.isVisible = true;
                self.dbsprts[3 + i * 2].pos = self.slug.Room.realizedRoom.MiddleOfTile(list[i].destinationCoord);
                self.dbsprts[3 + i * 2 + 1].pos = self.slug.Room.realizedRoom.MiddleOfTile(list[i].destinationCoord);
            }
            else
            {
                self.dbsprts[3 + i * 2].sprite.isVisible = false;
                self.dbsprts[3 + i * 2 + 1].sprite.isVisible = false;
            }
        }
    }
        
    private void RainWorldOnOnModsInit(On.RainWorld.orig_OnModsInit orig, RainWorld self)
    {
        // The stock mods init runs first, then the one-time registration; any failure in it is
        // logged and rethrown.
        orig(self);

        try
        {
            if (IsInit) return;
            IL.Player.MovementUpdate += PlayerOnMovementUpdate;
            MachineConnector.SetRegisteredOI("modmaker.betterpups", Options);
            BetterPupsModdedEnums.MovementConnectionType.RegisterValues();
            IsInit = true;

        }
        catch (Exception ex)
        {
            Logger.LogError(ex);
            throw;
        }
    }

    /// <summary>
    /// For slugcat path finders on a beam tile, scans 2 to 6 tiles straight up and returns the
    /// first tile with a beam, keeping room, x and abstract node. With coord.y = 10 it checks y =
    /// 12 through 16. If the tile has no beam, no beam is found above, or the creature is not a
    /// slugcat, the stock lookup decides.
    /// </summary>
    public WorldCoordinate SlugNPCAIFindReachableNeighbour(On.PathFinder.orig_FindReachableNeighbourIfPossible orig,PathFinder self,WorldCoordinate coord)
    {
        if (self.creature.creatureTemplate.type == CreatureTemplate.Type.Slugcat)
        {            
            if (self.realizedRoom.GetTile(coord).AnyBeam)
            {
                for (int i = 2; i < 7; i++)
                {
                    WorldCoordinate newcoord = new WorldCoordinate(coord.room, coord.x, coord.y + i, coord.abstractNode);
                    if (self.realizedRoom.GetTile(newcoord).AnyBeam)
                    {
                        return newcoord;
                    }
                }
            }
        }
        return orig(self, coord);
    }

    public PathCost SlugNPCAICheckConnectionCost(On.PathFinder.orig_CheckConnectionCost orig,PathFinder self,PathFinder.PathingCell start,PathFinder.PathingCell goal,MovementConnection connection,bool followingPath)
    {
        PathCost cost = orig(self,start,goal,connection,followingPath);
        // This applies only to slugcat path finders, on upward connections whose goal tile has a
        // beam; every other creature keeps orig's cost. If every tile from
        // the start up to, but not including, the goal is either air or a beam, the cost computed
        // by orig is replaced with an Allowed cost of 100 per unit of distance. For example, a
        // distance of 3 gives a cost of 300. This override also lifts an Unallowed result from
        // orig.
        if (self.creature.creatureTemplate.type == CreatureTemplate.Type.Slugcat && start.worldCoordinate.y < goal.worldCoordinate.y)
        {
            if (self.realizedRoom.GetTile(goal.worldCoordinate).AnyBeam)
            {
                bool pathClear = true;
                // i starts at 0, so the start tile itself is tested; with start y = 4 and goal y =
                // 7, tiles 4, 5 and 6 are checked. Only the start's column is checked, whatever
                // the goal's x.
                for (int i = 0; start.worldCoordinate.y + i < goal.worldCoordinate.y; i++)
                {
                    WorldCoordinate newcoord = new WorldCoordinate(start.worldCoordinate.room, start.worldCoordinate.x, start.worldCoordinate.y + i, start.worldCoordinate.abstractNode);

                    // A tile that is not air but has a beam still passes.
                    if (self.realizedRoom.GetTile(newcoord).Terrain != Room.Tile.TerrainType.Air && !self.realizedRoom.GetTile(newcoord).AnyBeam)
                    {
                        pathClear = false;
                        break;
                    }
                }

                if (pathClear)
                {
                    cost = new PathCost(100f * connection.distance, PathCost.Legality.Allowed);
                }
            }
        }
        return cost;
    }

    /// <summary>
    /// When the shortcut-avoid option is set as this manipulator runs, it inserts an unconditional
    /// branch into Player.MovementUpdate. It finds the first load of
    /// ShortcutData.Type.NPCTransportation and labels the next ldarg.0 after it. It then steps back
    /// to the preceding get_bodyChunks call and the brfalse before that, and emits the branch just
    /// after that brfalse. The code from there to the label is skipped whenever the brfalse falls
    /// through. A missing pattern makes the cursor throw, and the error is logged and rethrown.
    /// </summary>
    public void PlayerOnMovementUpdate(MonoMod.Cil.ILContext il)
    {
        if (Options.SlugNPCAvoidShortcut.Value)
        {
            try
            {
                var c = new ILCursor(il);
                ILLabel ld = null;
                c.GotoNext(i => i.MatchLdsfld<ShortcutData.Type>("NPCTransportation"));
                c.GotoNext(i => i.MatchLdarg(0));
                ld = il.DefineLabel(c.Next);
                c.GotoPrev(i => i.MatchCallOrCallvirt<PhysicalObject>("get_bodyChunks"));
                c.GotoPrev(MoveType.After, i => i.MatchBrfalse(out _));
                c.Emit(OpCodes.Br, ld);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                throw;
            }
        }
    }

    /// <summary>
    /// Runs for each connection the NPC's pathing weighs. It stores the creature's current position
    /// in prevcoord for the move hook, then marks NPC transport shortcuts Unallowed with the avoid
    /// option or Unwanted without it. The adjusted cost is passed on to the stock method.
    /// </summary>
    private PathCost SlugNPCAITravelPreference(On.MoreSlugcats.SlugNPCAI.orig_TravelPreference orig, SlugNPCAI self, MovementConnection connection, PathCost cost)
    {
        prevcoord = self.creature.pos;
        if (connection.type == MovementConnection.MovementType.NPCTransportation)
        {
            if (Options.SlugNPCAvoidShortcut.Value)
            {
                cost.legality = PathCost.Legality.Unallowed;
            }
            else
            {
                cost.legality = PathCost.Legality.Unwanted;
            }
        }
        if (Options.SlugNPCVisualize.Value)
        {
            // With the visualize option on, a pathing assist is created the first time one is
            // missing, which runs the constructor hook above.
            if (self.pathingAssist == null)
            {
                self.pathingAssist = new SlugNPCAI.PathingAssist(self.creature);
                visualizing = true;
            }
        }
        return orig(self, connection, cost);
    }

    private bool openAhead(WorldCoordinate checkCoord,WorldCoordinate destCoord,int dir,Room room)
    {
        for (int i = 1; checkCoord.x + i * dir != destCoord.x; i++)
        {
            for (int j = -1; checkCoord.y - j * dir != destCoord.y; j++)
            {
                WorldCoordinate newcoord = new WorldCoordinate(checkCoord.room,checkCoord.x + dir * i,checkCoord.y - j, checkCoord.abstractNode);

                if (room.GetTile(newcoord).Solid)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Replaces the stock check for every DoubleReachUp connection, for any creature. The
    /// connection is refused if any of the four tiles 1 to 4 above the start tile is accessible to
    /// the creature, and allowed otherwise. All other connection types go to the stock method.
    /// </summary>
    private bool SlugNPCAIIsConnectionAllowed(On.AImap.orig_IsConnectionAllowedForCreature orig,AImap self,MovementConnection connection,CreatureTemplate crit)
    {
        if (connection.type == MovementConnection.MovementType.DoubleReachUp)
        {
            if (self.TileAccessibleToCreature(connection.StartTile + new IntVector2(0,1), crit) || self.TileAccessibleToCreature(connection.StartTile + new IntVector2(0, 2), crit) || self.TileAccessibleToCreature(connection.StartTile + new IntVector2(0, 3), crit) || self.TileAccessibleToCreature(connection.StartTile + new IntVector2(0, 4), crit))
            {
                return false;
            }
            return true;
        }
        return orig(self,connection,crit);
    }

    /// <summary>
    /// Adjusts NPC movement only when the abstract AI has no path to its destination; with a path,
    /// or when neither case below applies, the stock move runs. One case is a higher destination
    /// while on a beam with pole-jump-up on; the other, tried only when that case's conditions
    /// fail, uses the side-jump option. The new AI option selects between two variants of these
    /// cases. Where a branch sets inputs without calling orig, the stock move does not run for that
    /// call.
    /// </summary>
    private void SlugNPCAIMove(On.MoreSlugcats.SlugNPCAI.orig_Move orig, SlugNPCAI self)
    {
        WorldCoordinate destination = self.abstractAI.destination;
        List<MovementConnection> upcoming = self.GetUpcoming();
        if (Options.SlugNPCNewAI.Value)
        {
            if (destination.y > self.creature.pos.y && self.OnAnyBeam() && Options.SlugNPCPoleJumpUp.Value)
            {
                if (!self.abstractAI.DoIHaveAPathToCoordinate(destination))
                {

                    // On a horizontal beam, this variant leaves movement to the stock method.
                    if (self.OnHorizontalBeam())
                    {
                        orig(self);
                    }
                    else if (self.OnVerticalBeam() && !self.cat.room.GetTile(self.cat.bodyChunks[0].pos).horizontalBeam)
                    {
                        // On a vertical beam whose head-chunk tile has no horizontal beam, scans y
                        // + 2 to y + 5 above the creature for any beam; at y = 10 that is tiles 12
                        // through 15.
                        bool beamAbove = false;
                        for (int i = 2; i < 6; i++)
                        {
                            WorldCoordinate newcoords = new WorldCoordinate(self.creature.pos.room, self.creature.pos.x, self.creature.pos.y + i, self.creature.pos.abstractNode);

                            if (self.cat.room.GetTile(newcoords).AnyBeam)
                            {
                                beamAbove = true;
                                break;
                            }
                        }
                        // At the beam tip with a beam above, presses up and jump with a jumpBoost
                        // of 100 and 30 ticks of simulated held jump, then lets the stock move run
                        // as well.
                        if (self.cat.animation == Player.AnimationIndex.BeamTip && beamAbove)
                        {
                            self.cat.input[0].y = 1;
                            self.jumping = true;
                            self.jumpDir = 0;
                            self.catchPoles = true;
                            self.forceJump = 30;
                            self.cat.input[0].jmp = true;
                            self.cat.jumpBoost = 100f;
                            self.cat.simulateHoldJumpButton = 30;
                            orig(self);
                        }
                        else if (self.cat.animation == Player.AnimationIndex.ClimbOnBeam || self.cat.animation == Player.AnimationIndex.GetUpToBeamTip)
                        {
                            // While still climbing or getting up to the tip, holds up with jump
                            // released and skips the stock move.
                            self.cat.input[0].y = 1;
                            self.jumping = false;
                            self.jumpDir = 0;
                            self.catchPoles = true;
                            self.forceJump = 30;
                            self.cat.input[0].jmp = false;
                        }
                        else
                        {
                            orig(self);
                        }
                    }
                    else if (self.cat.animation == Player.AnimationIndex.BeamTip || self.cat.animation == Player.AnimationIndex.GetUpToBeamTip)
                    {
                        // Otherwise, in a beam-tip animation, performs the same high straight-up
                        // jump without calling the stock move.
                        self.cat.input[0].y = 1;
                        self.cat.input[0].x = 0;
                        self.jumping = true;
                        self.jumpDir = 0;
                        self.catchPoles = true;
                        self.forceJump = 30;
                        self.cat.input[0].jmp = true;
                        self.cat.jumpBoost = 100f;
                        self.cat.simulateHoldJumpButton = 30;
                    }
                    else if (prevcoord == self.creature.pos)
                    {
                        // When the tile matches the position stored in prevcoord, pushes down and
                        // jumps toward the destination's side with no boost, with jumpDir 0 when x
                        // is equal; the stock move then runs too.
                        self.cat.input[0].y = -1;
                        if (destination.x > self.creature.pos.x)
                        {
                            self.jumpDir = 1;
                        }
                        else if (destination.x < self.creature.pos.x)
                        {
                            self.jumpDir = -1;
                        }
                        else
                        {
                            self.jumpDir = 0;
                        }
                        self.jumping = true;
                        self.catchPoles = true;
                        self.forceJump = 30;
                        self.cat.input[0].jmp = true;
                        self.cat.jumpBoost = 0f;
                        self.cat.simulateHoldJumpButton = 0;
                        orig(self);
                    }
                    else
                    {
                        orig(self);
                    }
                }
                else
                {
                    orig(self);
                }
            }
            else if (Options.SlugNPCJumpSide.Value)
            {
                if (!self.abstractAI.DoIHaveAPathToCoordinate(destination))
                {
                    // dir is -1 whenever the destination is not to the right, including when x is
                    // equal.
                    int dir = 0;
                    if (destination.x > self.creature.pos.x)
                    {
                        dir = 1;
                    }
                    else
                    {
                        dir = -1;
                    }
                    // Applies only 1 to 4 tiles above the destination while on a horizontal beam
                    // or solid tile; at y = 10 a destination at y = 7 qualifies and one at y = 5
                    // does not.
                    if (self.creature.pos.y > destination.y && self.creature.pos.y - destination.y < 5 && (self.cat.room.GetTile(self.creature.pos).horizontalBeam ||self.cat.room.GetTile(self.creature.pos).Solid))
                    {
                        // Within 6 tiles horizontally, or on a vertical beam, makes a short hop
                        // toward dir: forceJump 10, jumpBoost 6, 5 ticks of held jump. Farther
                        // away it only steers x toward dir, and clears y unless hanging on a
                        // horizontal beam.
                        if (Math.Abs(destination.x - self.creature.pos.x) < 7 || self.OnVerticalBeam())
                        {
                            self.cat.input[0].y = 1;
                            self.jumping = true;
                            self.jumpDir = dir;
                            self.catchPoles = true;
                            self.forceJump = 10;
                            self.cat.input[0].jmp = true;
                            self.cat.jumpBoost = 6f;
                            self.cat.simulateHoldJumpButton = 5;
                        }
                        else
                        {
                            if (self.OnHorizontalBeam() && self.cat.animation != Player.AnimationIndex.StandOnBeam)
                            {
                                self.cat.input[0].x = dir;
                            }
                            else
                            {
                                self.cat.input[0].y = 0;
                                self.cat.input[0].x = dir;
                            }
                        }
                    }
                    else
                    {
                        orig(self);
                    }
                }
                else
                {
                    orig(self);
                }
            }
            else
                orig(self);
        }
        else
        {
            // Variant used with the new AI option off; it takes the same cases but mostly sets
            // inputs without calling the stock move.
            if (destination.y > self.creature.pos.y && self.OnAnyBeam() && Options.SlugNPCPoleJumpUp.Value)
            {
                if (!self.abstractAI.DoIHaveAPathToCoordinate(destination))
                {
                    if (self.OnHorizontalBeam())
                    {
                        // On a horizontal beam whose head-chunk tile also has a vertical beam,
                        // holds straight up. Otherwise it steers toward the destination's x and
                        // presses up only while hanging from the beam.
                        if (self.cat.room.GetTile(self.cat.bodyChunks[0].pos).verticalBeam)
                        {
                            self.cat.input[0].y = 1;
                            self.cat.input[0].x = 0;
                        }
                        else
                        {
                            if (self.cat.animation == Player.AnimationIndex.HangFromBeam)
                            {
                                self.cat.input[0].y = 1;
                            }
                            if (destination.x > self.creature.pos.x)
                            {
                                self.cat.input[0].x = 1;
                            }
                            else if (destination.x < self.creature.pos.x)
                            {
                                self.cat.input[0].x = -1;
                            }
                            else
                            {
                                self.cat.input[0].x = 0;
                            }
                        }
                    }
                    else if (self.OnVerticalBeam())
                    {
                        // On a vertical beam, always holds up; at the tip it adds the high jump,
                        // and while climbing or getting up to the tip it keeps jump released.
                        self.cat.input[0].y = 1;
                        self.cat.input[0].x = 0;
                        if (self.cat.animation == Player.AnimationIndex.BeamTip)
                        {
                            self.cat.input[0].y = 1;
                            self.jumping = true;
                            self.jumpDir = 0;
                            self.catchPoles = true;
                            self.forceJump = 30;
                            self.cat.input[0].jmp = true;
                            self.cat.jumpBoost = 100f;
                            self.cat.simulateHoldJumpButton = 30;
                        }
                        else if (self.cat.animation == Player.AnimationIndex.ClimbOnBeam || self.cat.animation == Player.AnimationIndex.GetUpToBeamTip)
                        {
                            self.cat.input[0].y = 1;
                            self.jumping = false;
                            self.jumpDir = 0;
                            self.catchPoles = true;
                            self.forceJump = 30;
                            self.cat.input[0].jmp = false;
                        }
                    }
                    else if (self.cat.animation == Player.AnimationIndex.BeamTip || self.cat.animation == Player.AnimationIndex.GetUpToBeamTip)
                    {
                        self.cat.input[0].y = 1;
                        self.cat.input[0].x = 0;
                        self.jumping = true;
                        self.jumpDir = 0;
                        self.catchPoles = true;
                        self.forceJump = 30;
                        self.cat.input[0].jmp = true;
                        self.cat.jumpBoost = 100f;
                        self.cat.simulateHoldJumpButton = 30;
                    }
                    else if (prevcoord == self.creature.pos)
                    {
                        // The stalled case here keeps y neutral instead of pushing down and does
                        // not call the stock move.
                        self.cat.input[0].y = 0;
                        if (destination.x > self.creature.pos.x)
                        {
                            self.jumpDir = 1;
                        }
                        else if (destination.x < self.creature.pos.x)
                        {
                            self.jumpDir = -1;
                        }
                        else
                        {
                            self.jumpDir = 0;
                        }
                        self.jumping = true;
                        self.catchPoles = true;
                        self.forceJump = 30;
                        self.cat.input[0].jmp = true;
                        self.cat.jumpBoost = 0f;
                        self.cat.simulateHoldJumpButton = 0;
                    }
                    else
                    {
                        orig(self);
                    }
                }
                else
                {
                    orig(self);
                }
            }
            else if (Options.SlugNPCJumpSide.Value)
            {
                if (!self.abstractAI.DoIHaveAPathToCoordinate(destination))
                {
                    int dir = 0;
                    if (destination.x > self.creature.pos.x)
                    {
                        dir = 1;
                    }
                    else
                    {
                        dir = -1;
                    }
                    if (self.creature.pos.y > destination.y && self.creature.pos.y - destination.y < 5 && (self.cat.room.GetTile(self.creature.pos).horizontalBeam || self.cat.room.GetTile(self.creature.pos).Solid))
                    {
                        // Same hop as the other variant, but without pressing up.
                        if (Math.Abs(destination.x - self.creature.pos.x) < 7 || self.OnVerticalBeam())
                        {
                            self.jumping = true;
                            self.jumpDir = dir;
                            self.catchPoles = true;
                            self.forceJump = 10;
                            self.cat.input[0].jmp = true;
                            self.cat.jumpBoost = 6f;
                            self.cat.simulateHoldJumpButton = 5;
                        }
                        else
                        {
                            // Far away and on a horizontal beam while not standing on it, presses
                            // up with no sideways input; otherwise walks toward dir.
                            if (self.OnHorizontalBeam() && self.cat.animation != Player.AnimationIndex.StandOnBeam)
                            {
                                self.cat.input[0].y = 1;
                                self.cat.input[0].x = 0;
                            }
                            else
                            {
                                self.cat.input[0].y = 0;
                                self.cat.input[0].x = dir;
                            }
                        }
                    }
                    else
                    {
                        orig(self);
                    }
                }
                else
                {
                    orig(self);
                }
            }
            else
                orig(self);
        }
    }
}
