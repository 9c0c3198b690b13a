// Stand-in for the game's own types: only the members the mod, the example and the tests use,
// doing plain work on the data the host gives; no physics, no drawing.
using System;
using System.Collections.Generic;
using On;
using RWCustom;
using UnityEngine;

public class ExtEnum<T> where T : ExtEnum<T>
{
    public static readonly List<string> values = new List<string>();
    public readonly string value;

    public ExtEnum(string value, bool register = false)
    {
        this.value = value;
        if (register)
        {
            values.Add(value);
        }
    }

    public void Unregister() => values.Remove(value);

    public override string ToString() => value;
}

public class RainWorld
{
    public void OnModsInit() => Hooks.Chain<On.RainWorld.orig_OnModsInit>(self => { })(this);
}

public struct WorldCoordinate
{
    public int room, x, y, abstractNode;

    public WorldCoordinate(int room, int x, int y, int abstractNode)
    {
        this.room = room;
        this.x = x;
        this.y = y;
        this.abstractNode = abstractNode;
    }

    public static bool operator ==(WorldCoordinate a, WorldCoordinate b) => a.room == b.room && a.x == b.x && a.y == b.y && a.abstractNode == b.abstractNode;

    public static bool operator !=(WorldCoordinate a, WorldCoordinate b) => !(a == b);

    public override bool Equals(object obj) => obj is WorldCoordinate other && this == other;

    public override int GetHashCode() => (room, x, y, abstractNode).GetHashCode();

    public override string ToString() => $"({room}, {x}, {y}, {abstractNode})";
}

public struct PathCost
{
    public enum Legality
    {
        Allowed,
        Unwanted,
        Unallowed,
    }

    public float resistance;
    public Legality legality;

    public PathCost(float resistance, Legality legality)
    {
        this.resistance = resistance;
        this.legality = legality;
    }

    public bool Allowed => legality == Legality.Allowed;
}

public class MovementConnection
{
    public class MovementType : ExtEnum<MovementType>
    {
        public static readonly MovementType Standard = new MovementType("Standard", true);
        public static readonly MovementType SideHighway = new MovementType("SideHighway", true);
        public static readonly MovementType NPCTransportation = new MovementType("NPCTransportation", true);
        public static readonly MovementType DoubleReachUp = new MovementType("DoubleReachUp", true);

        public MovementType(string value, bool register = false) : base(value, register)
        {
        }
    }

    public MovementType type;
    public WorldCoordinate startCoord, destinationCoord;
    public int distance;

    public MovementConnection(MovementType type, WorldCoordinate startCoord, WorldCoordinate destinationCoord, int distance)
    {
        this.type = type;
        this.startCoord = startCoord;
        this.destinationCoord = destinationCoord;
        this.distance = distance;
    }

    public IntVector2 StartTile => new IntVector2(startCoord.x, startCoord.y);

    public override string ToString() => $"{type} {startCoord} -> {destinationCoord}";
}

public class CreatureTemplate
{
    public class Type : ExtEnum<Type>
    {
        public static readonly Type Slugcat = new Type("Slugcat", true);

        public Type(string value, bool register = false) : base(value, register)
        {
        }
    }

    public Type type;
    // Filled by the host; a movement type missing from it is Unallowed.
    public Dictionary<MovementConnection.MovementType, PathCost> pathingResistances = new Dictionary<MovementConnection.MovementType, PathCost>();

    public CreatureTemplate(Type type)
    {
        this.type = type;
    }

    public PathCost ConnectionResistance(MovementConnection.MovementType type)
    {
        return pathingResistances.TryGetValue(type, out PathCost cost) ? cost : new PathCost(0f, PathCost.Legality.Unallowed);
    }
}

public class AbstractRoomNode
{
    public class Type : ExtEnum<Type>
    {
        public static readonly Type Exit = new Type("Exit", true);
        public static readonly Type SideExit = new Type("SideExit", true);

        public Type(string value, bool register = false) : base(value, register)
        {
        }
    }

    public Type type;

    public AbstractRoomNode(Type type)
    {
        this.type = type;
    }
}

public class AbstractRoom
{
    public AbstractRoomNode[] nodes;
    public Room realizedRoom;

    public AbstractRoom(AbstractRoomNode[] nodes, Room realizedRoom)
    {
        this.nodes = nodes;
        this.realizedRoom = realizedRoom;
    }
}

public class World
{
    public int firstRoomIndex;
    private readonly AbstractRoom[] rooms;

    public World(int firstRoomIndex, params AbstractRoom[] rooms)
    {
        this.firstRoomIndex = firstRoomIndex;
        this.rooms = rooms;
    }

    public int NumberOfRooms => rooms.Length;

    public AbstractRoom GetAbstractRoom(int room) => rooms[room - firstRoomIndex];

    public int SideHighwayDistanceBetweenNodes(WorldCoordinate a, WorldCoordinate b) => Math.Abs(a.room - b.room) + Math.Abs(a.abstractNode - b.abstractNode);
}

public struct ShortcutData
{
    public class Type : ExtEnum<Type>
    {
        public static readonly Type NPCTransportation = new Type("NPCTransportation", true);

        public Type(string value, bool register = false) : base(value, register)
        {
        }
    }

    public Type shortCutType;
}

public class Room
{
    public class Tile
    {
        public enum TerrainType
        {
            Air,
            Solid,
        }

        public TerrainType Terrain;
        public bool horizontalBeam, verticalBeam;

        public bool AnyBeam => horizontalBeam || verticalBeam;

        public bool Solid => Terrain == TerrainType.Solid;
    }

    public Tile[,] Tiles;
    public List<object> updateList = new List<object>();
    public Dictionary<IntVector2, ShortcutData> shortcuts = new Dictionary<IntVector2, ShortcutData>();

    public Room(int width, int height)
    {
        Tiles = new Tile[width, height];
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                Tiles[x, y] = new Tile();
            }
        }
    }

    // Outside the room every tile is solid.
    public Tile GetTile(int x, int y)
    {
        bool inside = x >= 0 && y >= 0 && x < Tiles.GetLength(0) && y < Tiles.GetLength(1);
        return inside ? Tiles[x, y] : new Tile { Terrain = Tile.TerrainType.Solid };
    }

    public Tile GetTile(WorldCoordinate pos) => GetTile(pos.x, pos.y);

    public Tile GetTile(Vector2 pos)
    {
        IntVector2 tile = GetTilePosition(pos);
        return GetTile(tile.x, tile.y);
    }

    public IntVector2 GetTilePosition(Vector2 pos) => new IntVector2((int)Math.Floor(pos.x / 20f), (int)Math.Floor(pos.y / 20f));

    public Vector2 MiddleOfTile(WorldCoordinate pos) => new Vector2(pos.x * 20f + 10f, pos.y * 20f + 10f);

    public void AddObject(object obj) => updateList.Add(obj);

    public ShortcutData shortcutData(IntVector2 pos) => shortcuts.TryGetValue(pos, out ShortcutData data) ? data : default(ShortcutData);
}

public class AImap
{
    public Room room;

    public AImap(Room room)
    {
        this.room = room;
    }

    /// <summary>
    /// crit is ignored here, so any tile that is not solid counts as accessible; the game checks
    /// the tile against what the creature's template can use.
    /// </summary>
    public bool TileAccessibleToCreature(IntVector2 pos, CreatureTemplate crit) => !room.GetTile(pos.x, pos.y).Solid;

    public bool IsConnectionAllowedForCreature(MovementConnection connection, CreatureTemplate crit)
    {
        return Hooks.Chain<On.AImap.orig_IsConnectionAllowedForCreature>((self, c, template) => template.ConnectionResistance(c.type).Allowed)(this, connection, crit);
    }
}

public class AbstractCreature
{
    public CreatureTemplate creatureTemplate;
    public WorldCoordinate pos;
    public AbstractRoom Room;
    public AbstractCreatureAI abstractAI;

    public AbstractCreature(CreatureTemplate creatureTemplate, WorldCoordinate pos, AbstractRoom room)
    {
        this.creatureTemplate = creatureTemplate;
        this.pos = pos;
        Room = room;
        abstractAI = new AbstractCreatureAI(this);
    }
}

public class AbstractCreatureAI
{
    public AbstractCreature parent;
    public ArtificialIntelligence RealAI;
    public WorldCoordinate destination;

    public AbstractCreatureAI(AbstractCreature parent)
    {
        this.parent = parent;
    }

    // Follows the path from the creature's position for a bounded number of steps.
    public bool DoIHaveAPathToCoordinate(WorldCoordinate coord)
    {
        WorldCoordinate pos = parent.pos;
        for (int i = 0; i < 100 && pos != coord; i++)
        {
            MovementConnection step = (RealAI.pathFinder as StandardPather).FollowPath(pos, false);
            if (step == null)
            {
                return false;
            }
            pos = step.destinationCoord;
        }
        return pos == coord;
    }
}

public class ArtificialIntelligence
{
    public AbstractCreature creature;
    public PathFinder pathFinder;
}

public class AItile
{
    public List<MovementConnection> outgoingPaths = new List<MovementConnection>();
    public List<MovementConnection> incomingPaths = new List<MovementConnection>();
}

public class PathFinder
{
    public class PathingCell
    {
        public WorldCoordinate worldCoordinate;

        public PathingCell(WorldCoordinate worldCoordinate)
        {
            this.worldCoordinate = worldCoordinate;
        }
    }

    public ArtificialIntelligence AI;
    public World world;
    public AbstractCreature creature;
    public Room realizedRoom;
    public Dictionary<WorldCoordinate, AItile> aiTiles = new Dictionary<WorldCoordinate, AItile>();

    public PathFinder(ArtificialIntelligence AI, World world, AbstractCreature creature)
    {
        this.AI = AI;
        this.world = world;
        this.creature = creature;
        realizedRoom = creature.Room.realizedRoom;
    }

    public AItile AITileAtWorldCoordinate(WorldCoordinate pos)
    {
        if (!aiTiles.TryGetValue(pos, out AItile tile))
        {
            aiTiles[pos] = tile = new AItile();
        }
        return tile;
    }

    public void ConnectAITile(int room, int node) => AITileAtWorldCoordinate(new WorldCoordinate(room, -1, -1, node));

    /// <summary>
    /// The body does nothing here; in the game SetUpWorld builds the pather's data for the world.
    /// </summary>
    public void SetUpWorld() => Hooks.Chain<On.PathFinder.orig_SetUpWorld>(self => { })(this);

    public WorldCoordinate FindReachableNeighbourIfPossible(WorldCoordinate coord)
    {
        // With no hooks the coordinate comes back unchanged here; the game searches nearby tiles
        // for a reachable one when the given tile is not reachable.
        return Hooks.Chain<On.PathFinder.orig_FindReachableNeighbourIfPossible>((self, c) => c)(this, coord);
    }

    public PathCost CheckConnectionCost(PathingCell start, PathingCell goal, MovementConnection connection, bool followingPath)
    {
        return Hooks.Chain<On.PathFinder.orig_CheckConnectionCost>((self, s, g, c, f) => self.creature.creatureTemplate.ConnectionResistance(c.type))(this, start, goal, connection, followingPath);
    }
}

public class StandardPather : PathFinder
{
    public StandardPather(ArtificialIntelligence AI, World world, AbstractCreature creature) : base(AI, world, creature)
    {
    }

    public MovementConnection FollowPath(WorldCoordinate originPos, bool actuallyFollowingThisPath)
    {
        // Only the origin tile's first outgoing connection is returned, whatever the destination;
        // the game's pather picks the connection its cost map rates best.
        return aiTiles.TryGetValue(originPos, out AItile tile) && tile.outgoingPaths.Count > 0 ? tile.outgoingPaths[0] : null;
    }
}

public class BodyChunk
{
    public Vector2 pos;
}

public class PhysicalObject
{
    public BodyChunk[] bodyChunks { get; set; }
    public Room room;
}

public class Creature : PhysicalObject
{
}

public class Player : Creature
{
    public struct InputPackage
    {
        public int x, y;
        public bool jmp;
    }

    public class AnimationIndex : ExtEnum<AnimationIndex>
    {
        public static readonly AnimationIndex BeamTip = new AnimationIndex("BeamTip", true);
        public static readonly AnimationIndex ClimbOnBeam = new AnimationIndex("ClimbOnBeam", true);
        public static readonly AnimationIndex GetUpToBeamTip = new AnimationIndex("GetUpToBeamTip", true);
        public static readonly AnimationIndex StandOnBeam = new AnimationIndex("StandOnBeam", true);
        public static readonly AnimationIndex HangFromBeam = new AnimationIndex("HangFromBeam", true);

        public AnimationIndex(string value, bool register = false) : base(value, register)
        {
        }
    }

    public InputPackage[] input = new InputPackage[1];
    public AnimationIndex animation;
    public float jumpBoost;
    public int simulateHoldJumpButton;
    public bool isNPC;
    public IntVector2? enteringShortCut;

    // The player stands with its one body chunk in the middle of the creature's tile.
    public Player(AbstractCreature abstractCreature)
    {
        room = abstractCreature.Room.realizedRoom;
        bodyChunks = new[] { new BodyChunk { pos = room.MiddleOfTile(abstractCreature.pos) } };
    }

    // Read by IL.Player.MovementUpdate, not run: an NPC standing on an NPC shortcut enters it.
    public void MovementUpdate(bool eu)
    {
        bool takeShortcut = false;
        if (isNPC)
        {
            takeShortcut = room.shortcutData(room.GetTilePosition(bodyChunks[0].pos)).shortCutType == ShortcutData.Type.NPCTransportation;
        }
        enteringShortCut = takeShortcut ? room.GetTilePosition(bodyChunks[0].pos) : (IntVector2?)null;
    }
}

public class FriendTracker
{
    public Creature friend;
}

public class DebugSprite
{
    public Vector2 pos;
    public FSprite sprite;

    public DebugSprite(Vector2 pos, FSprite sprite, Room room)
    {
        this.pos = pos;
        this.sprite = sprite;
    }
}

namespace MoreSlugcats
{
    public class SlugNPCAI : ArtificialIntelligence
    {
        public class PathingAssist
        {
            public AbstractCreature slug;
            public SlugNPCAI AI;
            public Color color;
            public FLabel behaviorType, followCloseness, toldToPlay;
            public DebugSprite[] dbsprts;

            public PathingAssist(AbstractCreature slug)
            {
                Hooks.Chain<On.MoreSlugcats.SlugNPCAI.PathingAssist.orig_ctor>((self, s) =>
                {
                    self.slug = s;
                    self.AI = s.abstractAI.RealAI as SlugNPCAI;
                })(this, slug);
            }

            // The game's own overlay is not rebuilt: without the mod these do nothing.
            public void VisualizeConnection() => Hooks.Chain<On.MoreSlugcats.SlugNPCAI.PathingAssist.orig_VisualizeConnection>(self => { })(this);

            public void VisualizeInput(Player.InputPackage input) => Hooks.Chain<On.MoreSlugcats.SlugNPCAI.PathingAssist.orig_VisualizeInput>((self, i) => { })(this, input);
        }

        public Player cat;
        public FriendTracker friendTracker = new FriendTracker();
        public PathingAssist pathingAssist;
        public bool jumping, catchPoles;
        public int jumpDir, forceJump;

        public SlugNPCAI(AbstractCreature creature, World world)
        {
            this.creature = creature;
            pathFinder = new StandardPather(this, world, creature);
            creature.abstractAI.RealAI = this;
            cat = new Player(creature);
        }

        public AbstractCreatureAI abstractAI => creature.abstractAI;

        public bool OnAnyBeam() => cat.room.GetTile(cat.bodyChunks[0].pos).AnyBeam;

        public bool OnHorizontalBeam() => cat.room.GetTile(cat.bodyChunks[0].pos).horizontalBeam;

        public bool OnVerticalBeam() => cat.room.GetTile(cat.bodyChunks[0].pos).verticalBeam;

        // Without the mod the slugpup's own movement is not rebuilt: Move does nothing.
        public void Move() => Hooks.Chain<On.MoreSlugcats.SlugNPCAI.orig_Move>(self => { })(this);

        public PathCost TravelPreference(MovementConnection coord, PathCost cost)
        {
            return Hooks.Chain<On.MoreSlugcats.SlugNPCAI.orig_TravelPreference>((self, c, pathCost) => pathCost)(this, coord, cost);
        }

        public List<MovementConnection> GetUpcoming()
        {
            return Hooks.Chain<On.MoreSlugcats.SlugNPCAI.orig_GetUpcoming>(self =>
            {
                MovementConnection first = (self.pathFinder as StandardPather).FollowPath(self.creature.pos, false);
                return first == null ? null : new List<MovementConnection> { first };
            })(this);
        }
    }
}
