/*
 * Holds two extra movement connection types, NewCreature and AnotherNewCreature, created by
 * RegisterValues and released by UnregisterValues. RegisterValues must run before either field is
 * read.
 */
namespace BetterPups
{
    public class BetterPupsModdedEnums
    {
        public class MovementConnectionType
        {
            /// <summary>
            /// Set by RegisterValues when the mods are initialised, and null again after UnregisterValues.
            /// </summary>
            public static MovementConnection.MovementType NewCreature;
            public static MovementConnection.MovementType AnotherNewCreature;

            public static void RegisterValues()
            {
                NewCreature = new MovementConnection.MovementType("NewCreature", true);
                AnotherNewCreature = new MovementConnection.MovementType("AnotherNewCreature", true);
            }

            public static void UnregisterValues()
            {
                // The null-conditional call lets this run safely even if RegisterValues never ran.
                // Nulling the fields afterwards lets a later RegisterValues create them again.
                NewCreature?.Unregister();
                NewCreature = null;
                AnotherNewCreature?.Unregister();
                AnotherNewCreature = null;
            }
        }
    }
}
