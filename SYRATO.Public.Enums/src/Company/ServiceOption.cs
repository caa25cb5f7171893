/*
 * Service options: customer waits, direct acceptance, pickup, delivery or rental car, numbered 1
 * to 5. Unknown (0) has no display text.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Company
{
    public enum ServiceOption
    {
        Unknown = 0,

        [Description("Kunde wartet")]
        Waiting = 1,

        [Description("Direktannahme")]
        DirectAcceptance = 2,

        [Description("Abholservice")]
        PickupService = 3,

        [Description("Bringservice")]
        DeliveryService = 4,

        [Description("Ersatzwagen")]
        RentalCar = 5
    }
}
