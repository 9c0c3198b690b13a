namespace BetterPups
{
    public class BetterPupsModdedEnums
    {
        public class MovementConnectionType
        {
            /// <summary>
            /// These fields stay unassigned because RegisterValues has an empty body.
            /// </summary>
            public static MovementConnection.MovementType NewCreature;
            public static MovementConnection.MovementType AnotherNewCreature;

            public static void RegisterValues()
            {
            }

            public static void UnregisterValues()
            {

            }
        }
    }
}
