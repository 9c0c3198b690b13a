/*
 * Checks the plugin's startup, its options page, its shortcut travel preference, its patch of the
 * player's movement update and its modded movement types. The plugin is started once for all
 * tests, so the patched method definition and the registered enum values are shared, and each test
 * starts from the option defaults set by StartedPlugin. The patch test compares the stored patched
 * definition with a fresh read of the same method, and the disable test re-registers the values it
 * removed so later tests still find them.
 */
using System.Linq;
using Menu.Remix.MixedUI;
using Mono.Cecil;
using Mono.Cecil.Cil;
using MonoMod.Cil;
using MoreSlugcats;
using Xunit;

namespace BetterPups.Tests
{
    public class PluginTests : StartedPlugin
    {
        [Fact]
        public void StartRegistersOptionsAndPatchesMovementOnce()
        {
            // Mod init already ran once at startup; calling it again must not patch a second time.
            new RainWorld().OnModsInit();

            Assert.IsType<BetterPupsOptions>(MachineConnector.GetRegisteredOI("modmaker.betterpups"));
            // The patched definition holds exactly one instruction more than a fresh read of the
            // method, the single inserted branch.
            Assert.Equal(IL.Player.ReadMovementUpdate().Body.Instructions.Count + 1, IL.Player.MovementUpdateDefinition.Body.Instructions.Count);
        }

        [Fact]
        public void OptionsPageHasOneTabWithTheRowsBoundToTheOptions()
        {
            Options.Initialize();

            OpTab tab = Assert.Single(Options.Tabs);
            Assert.Equal("Options", tab.name);
            var boxes = tab.items.OfType<OpCheckBox>().ToList();
            // Four rows 30 apart from 520, then the debug row far below at 240.
            Assert.Equal(new[] { 520f, 490f, 460f, 430f, 240f }, boxes.Select(b => b.pos.y));
            Assert.Equal(new[] { Options.SlugNPCAvoidShortcut, Options.SlugNPCPoleJumpUp, Options.SlugNPCJumpSide, Options.SlugNPCNewAI, Options.SlugNPCVisualize }, boxes.Select(b => b.config));
            Assert.Equal(new[] { "SlugNPCAvoidShortcut", "SlugNPCPoleJumpUp", "SlugNPCJumpSide", "SlugNPCNewAI", "SlugNPCVisualize" }, boxes.Select(b => b.config.key));
            Assert.Equal(new[] { true, true, true, true, false }, boxes.Select(b => b.config.defaultValue));
            // Every checkbox has a label at x 50 on its own row.
            Assert.All(boxes, b => Assert.Contains(tab.items.OfType<OpLabel>(), l => l.pos.x == 50f && l.pos.y == b.pos.y));
            Assert.Equal(new[] { "Options", "Debug Options" }, tab.items.OfType<OpLabel>().Where(l => l.bigText).Select(l => l.text));
        }

        [Fact]
        public void TravelPreferenceMakesNPCShortcutsUnallowedOrUnwanted()
        {
            SlugNPCAI ai = Slugpup(2, 2);
            var next = new WorldCoordinate(0, 3, 2, -1);
            var shortcut = new MovementConnection(MovementConnection.MovementType.NPCTransportation, ai.creature.pos, next, 1);
            var allowed = new PathCost(1f, PathCost.Legality.Allowed);

            // With the default of avoiding shortcuts, an NPC transport connection becomes
            // unallowed while a standard one stays allowed.
            Assert.Equal(PathCost.Legality.Unallowed, ai.TravelPreference(shortcut, allowed).legality);
            Assert.Equal(PathCost.Legality.Allowed, ai.TravelPreference(new MovementConnection(MovementConnection.MovementType.Standard, ai.creature.pos, next, 1), allowed).legality);
            Options.SlugNPCAvoidShortcut.Value = false;
            // Turning the option off softens the shortcut to unwanted rather than allowed.
            Assert.Equal(PathCost.Legality.Unwanted, ai.TravelPreference(shortcut, allowed).legality);
        }

        [Fact]
        public void MovementPatchSkipsTheShortcutCheckOnlyWhenAvoiding()
        {
            var instrs = IL.Player.MovementUpdateDefinition.Body.Instructions;
            Instruction br = Assert.Single(instrs, i => i.OpCode == OpCodes.Br);
            Assert.Contains(br.Previous.OpCode, new[] { OpCodes.Brfalse, OpCodes.Brfalse_S });
            // The inserted branch sits before the first call to get_bodyChunks.
            Assert.True(instrs.IndexOf(br) < instrs.IndexOf(instrs.First(i => i.Operand is MethodReference m && m.Name == "get_bodyChunks")));
            int shortcutCheck = instrs.IndexOf(instrs.Single(i => i.Operand is FieldReference f && f.Name == "NPCTransportation"));
            // It jumps to the first ldarg.0 after the NPCTransportation field load, past the
            // shortcut check.
            Assert.Same(instrs.Skip(shortcutCheck).First(i => i.OpCode == OpCodes.Ldarg_0), br.Operand);

            Options.SlugNPCAvoidShortcut.Value = false;
            MethodDefinition fresh = IL.Player.ReadMovementUpdate();
            var before = fresh.Body.Instructions.Select(i => i.ToString()).ToList();
            // The option is read when the manipulator runs: with it off, a fresh copy of the
            // method is left unchanged.
            Plugin.PlayerOnMovementUpdate(new ILContext(fresh));
            Assert.Equal(before, fresh.Body.Instructions.Select(i => i.ToString()));
        }

        [Fact]
        public void ModdedMovementTypesAreRegisteredUntilDisable()
        {
            var names = new[] { "NewCreature", "AnotherNewCreature" };
            try
            {
                Assert.Equal(names, new[] { BetterPupsModdedEnums.MovementConnectionType.NewCreature, BetterPupsModdedEnums.MovementConnectionType.AnotherNewCreature }.Select(t => t.value));
                Assert.All(names, name => Assert.Contains(name, MovementConnection.MovementType.values));

                // Disabling clears both enum fields and removes their names from the game's
                // movement types.
                Plugin.OnDisable();
                Assert.Null(BetterPupsModdedEnums.MovementConnectionType.NewCreature);
                Assert.Null(BetterPupsModdedEnums.MovementConnectionType.AnotherNewCreature);
                Assert.All(names, name => Assert.DoesNotContain(name, MovementConnection.MovementType.values));
            }
            finally
            {
                // The plugin is shared by all tests, so the values are registered again even when
                // an assertion above fails.
                BetterPupsModdedEnums.MovementConnectionType.RegisterValues();
            }
        }
    }
}
