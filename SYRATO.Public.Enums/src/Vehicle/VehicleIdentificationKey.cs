/*
 * Lists kinds of identification key, each with display text in a Description attribute.
 */
namespace SYRATO.Public.Enums.Vehicle
{
    public enum VehicleIdentificationKey
    {
        [System.ComponentModel.Description("")]
        Undefined = 0,

        [System.ComponentModel.Description("Jupiter-Id")]
        JupiterId = 1,
    }
}
