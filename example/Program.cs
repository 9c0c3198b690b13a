// The start: does the loader's and the game's part and prints what the mod gives back.
using System;
using System.Linq;
using BetterPups;
using Menu.Remix.MixedUI;
using Mono.Cecil.Cil;
using MoreSlugcats;

// The loader constructs and enables the plugin; the game then initialises its mods.
var plugin = new BetterPupsCore();
plugin.OnEnable();
new RainWorld().OnModsInit();

var options = (BetterPupsOptions)MachineConnector.GetRegisteredOI("modmaker.betterpups");
options.Initialize();
Console.WriteLine($"Options page, tab \"{options.Tabs[0].name}\":");
foreach (UIelement item in options.Tabs[0].items)
{
    Console.WriteLine(item is OpCheckBox box ? $"  y {box.pos.y}: [{(box.config.Value ? "x" : " ")}] {box.config.key}" : $"  y {item.pos.y}: {((OpLabel)item).text}");
}

var instrs = IL.Player.MovementUpdateDefinition.Body.Instructions;
int br = instrs.IndexOf(instrs.First(i => i.OpCode == OpCodes.Br));
Console.WriteLine("Player.MovementUpdate around the inserted br:");
foreach (Instruction instr in instrs.Skip(br - 2).Take(4))
{
    Console.WriteLine($"  {instr.OpCode} {(instr.Operand is Instruction target ? target.ToString() : instr.Operand)}");
}

// One small room: a vertical beam from y 1 to 2 with another beam tile at y 5, and a path of
// three steps from the slugpup at (2, 2), the second through an NPC shortcut.
var room = new Room(8, 8);
room.Tiles[2, 1].verticalBeam = room.Tiles[2, 2].verticalBeam = room.Tiles[2, 5].verticalBeam = true;
var template = new CreatureTemplate(CreatureTemplate.Type.Slugcat);
var slugpup = new AbstractCreature(template, new WorldCoordinate(0, 2, 2, -1), new AbstractRoom(new AbstractRoomNode[0], room));
var ai = new SlugNPCAI(slugpup, new World(0, slugpup.Room));
MovementConnection shortcut = null;
for (int x = 2; x < 5; x++)
{
    var step = new MovementConnection(x == 3 ? MovementConnection.MovementType.NPCTransportation : MovementConnection.MovementType.Standard, new WorldCoordinate(0, x, 2, -1), new WorldCoordinate(0, x + 1, 2, -1), 1);
    ai.pathFinder.AITileAtWorldCoordinate(step.startCoord).outgoingPaths.Add(step);
    shortcut = x == 3 ? step : shortcut;
}
slugpup.abstractAI.destination = new WorldCoordinate(0, 2, 7, -1);
ai.cat.animation = Player.AnimationIndex.BeamTip;
options.SlugNPCVisualize.Value = true;

// One frame of the slugpup's AI.
PathCost cost = ai.TravelPreference(shortcut, new PathCost(1f, PathCost.Legality.Allowed));
Console.WriteLine($"TravelPreference on {shortcut}: {cost.legality}");
Console.WriteLine("Upcoming: " + string.Join(", ", ai.GetUpcoming().Select(c => c.destinationCoord)));
ai.Move();
Player.InputPackage input = ai.cat.input[0];
Console.WriteLine($"Move: input x {input.x} y {input.y} jmp {input.jmp}; jumping {ai.jumping} jumpDir {ai.jumpDir} catchPoles {ai.catchPoles} forceJump {ai.forceJump} jumpBoost {ai.cat.jumpBoost} simulateHoldJumpButton {ai.cat.simulateHoldJumpButton}");
ai.pathingAssist.VisualizeConnection();
ai.pathingAssist.VisualizeInput(input);
Console.WriteLine("Visible overlay sprites: " + string.Join(", ", ai.pathingAssist.dbsprts.Select((s, i) => s.sprite.isVisible ? $"{i} at {s.pos}" : null).Where(s => s != null)));
