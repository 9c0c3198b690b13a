/*
 * Builds the mod's Remix options page of five boolean settings. The constructor binds each setting
 * to a saved config key with a default value. Initialize then lays out one tab with a checkbox and
 * label per setting, plus "Options" and "Debug Options" headers. The rest of the mod reads these
 * settings through the public Configurable fields.
 */
using BepInEx.Logging;
using Menu.Remix.MixedUI;

namespace BetterPups
{
    public class BetterPupsOptions : OptionInterface
    {
        private readonly ManualLogSource Logger;
        public readonly Configurable<bool> SlugNPCAvoidShortcut;
        public readonly Configurable<bool> SlugNPCPoleJumpUp;
        public readonly Configurable<bool> SlugNPCJumpSide;
        public readonly Configurable<bool> SlugNPCNewAI;
        public readonly Configurable<bool> SlugNPCVisualize;
        private UIelement[] UIArrPlayerOptions;

        public BetterPupsOptions(BetterPupsCore modInstance, ManualLogSource loggerSource)
        {
            Logger = loggerSource;
            // Each string is the key the value is saved under, so renaming one drops a player's
            // saved choice back to the default. Four settings default to on, while the visualizer
            // defaults to off.
            SlugNPCAvoidShortcut = config.Bind("SlugNPCAvoidShortcut", true);
            SlugNPCPoleJumpUp = config.Bind("SlugNPCPoleJumpUp", true);
            SlugNPCJumpSide = config.Bind("SlugNPCJumpSide", true);
            SlugNPCNewAI = config.Bind("SlugNPCNewAI", true);
            SlugNPCVisualize = config.Bind("SlugNPCVisualize", false);
        }

        public override void Initialize()
        {
            var OptionsTab = new OpTab(this, "Options");
            Tabs = new[]
            {
                OptionsTab,
            };

            // Rows step down by 30 units from y 550, with each checkbox at x 10 and its label at x
            // 50 on the same y. A new row therefore needs the next free y, such as 400 after 430,
            // and the debug group starts lower at 270.
            UIArrPlayerOptions = new UIelement[]
            {
                new OpLabel(10f, 550f, "Options", true),
                new OpCheckBox(SlugNPCAvoidShortcut, 10f, 520f),
                new OpLabel(50f, 520f, "Slugpups will avoid using creature shortcuts."),
                new OpCheckBox(SlugNPCPoleJumpUp, 10f, 490f),
                new OpLabel(50f, 490f, "Slugpups will jump from the top of a pole to grab a pole above."),
                new OpCheckBox(SlugNPCJumpSide, 10f, 460f),
                new OpLabel(50f, 460f, "Slugpups will jump to platforms to the side, if possible. (somewhat unreliable)"),
                new OpCheckBox(SlugNPCNewAI, 10f, 430f),
                new OpLabel(50f, 430f, "[WIP] Slugpups will use an improved pathfinder"),
                new OpLabel(10f, 270f, "Debug Options", true),
                new OpCheckBox(SlugNPCVisualize, 10f, 240f),
                new OpLabel(50f, 240f, "Visualize the Slugpup's pathing"),
            };

            OptionsTab.AddItems(UIArrPlayerOptions);
        }

        /// <summary>
        /// The Remix base calls Update, but this class adds no per-frame work.
        /// </summary>
        public override void Update()
        {
        }
    }
}
