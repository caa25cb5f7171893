using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts.CustomerNotification
{
    [DataContract]
    public class CustomerNotificationSettings
    {
    }
}
