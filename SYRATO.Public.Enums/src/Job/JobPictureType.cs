/*
 * Categories of job pictures: damage, condition at takeover, during repair, after repair, and
 * stored tyres or wheels. DamagePicture is 0 and therefore the default.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Job
{
    public enum JobPictureType
    {
        [Description("Schadensbild")]
        DamagePicture = 0,

        [Description("Zustand bei Übernahme")]
        BeforeRepair = 1,

        [Description("Während Reparatur")]
        DuringRepair = 2,

        [Description("Nach Reparatur")]
        AfterRepair = 3,

        [Description("Eingelagerte Reifen/Felgen")]
        StoredTiresAndWheels = 4
    }
}
