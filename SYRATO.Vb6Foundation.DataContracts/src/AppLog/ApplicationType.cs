/*
 * Distinguishes two kinds of program: Application, which is the default value 0, and Service.
 */
namespace SYRATO.Vb6Foundation.DataContracts.AppLog
{
    public enum ApplicationType
    {
        Application,
        Service
    }
}
