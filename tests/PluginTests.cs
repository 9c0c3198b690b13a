using System.Linq;
using Menu.Remix.MixedUI;
using Xunit;

namespace BetterPups.Tests
{
    public class PluginTests : StartedPlugin
    {
        [Fact]
        public void StartRegistersOptionsAndPatchesMovementOnce()
        {
            new RainWorld().OnModsInit();

            Assert.IsType<BetterPupsOptions>(MachineConnector.GetRegisteredOI("modmaker.betterpups"));
            Assert.Equal(IL.Player.ReadMovementUpdate().Body.Instructions.Count + 1, IL.Player.MovementUpdateDefinition.Body.Instructions.Count);
        }

        [Fact]
        public void OptionsPageHasOneTabWithTheRowsBoundToTheOptions()
        {
            Options.Initialize();

            OpTab tab = Assert.Single(Options.Tabs);
            Assert.Equal("Options", tab.name);
            var boxes = tab.items.OfType<OpCheckBox>().ToList();
            Assert.Equal(new[] { 520f, 490f, 460f, 430f, 240f }, boxes.Select(b => b.pos.y));
            Assert.Equal(new[] { Options.SlugNPCAvoidShortcut, Options.SlugNPCPoleJumpUp, Options.SlugNPCJumpSide, Options.SlugNPCNewAI, Options.SlugNPCVisualize }, boxes.Select(b => b.config));
            Assert.Equal(new[] { "SlugNPCAvoidShortcut", "SlugNPCPoleJumpUp", "SlugNPCJumpSide", "SlugNPCNewAI", "SlugNPCVisualize" }, boxes.Select(b => b.config.key));
            Assert.Equal(new[] { true, true, true, true, false }, boxes.Select(b => b.config.defaultValue));
            Assert.All(boxes, b => Assert.Contains(tab.items.OfType<OpLabel>(), l => l.pos.x == 50f && l.pos.y == b.pos.y));
            Assert.Equal(new[] { "Options", "Debug Options" }, tab.items.OfType<OpLabel>().Where(l => l.bigText).Select(l => l.text));
        }
    }
}
