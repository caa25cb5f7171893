using System.Runtime.Serialization;

namespace SYRATO.LicensingContracts_
{
    /// <summary>
    /// Member names are what go over the wire; renaming one breaks clients still using the old
    /// name.
    /// </summary>
    [DataContract]
    public enum RegistrationStatus
    {
        [EnumMember]
        None = 0,

        [EnumMember]
        Pending = 1,

        [EnumMember]
        Success = 2,

        [EnumMember]
        Error = 3,

        /// <summary>
        /// Accepted is 4, after Error, so the numbers do not follow the order of the workflow.
        /// </summary>
        [EnumMember]
        Accepted = 4,

        // Results of an OSA registration as the admin web app reads them (LicensingController.RegisterNewOsa).
        [EnumMember]
        Registred = 5,

        [EnumMember]
        Updated = 6,

        [EnumMember]
        AlreadyExisting = 7
    }
}
