using System.ServiceModel;

namespace SYRATO.SELLEZO.TcsServiceClient.ServiceContracts
{
    /// <summary>
    /// Der Stempeldienst des TCS: Datenexport und Datenänderungen über einen Endpoint.
    /// </summary>
    [ServiceContract]
    public interface IStampService : IDataExport, IDataChanges
    {
    }
}
