namespace SYRATO.SELLEZO.DataAccess_.CommandHandler.VCS
{
    /// <summary>
    /// Parameter ids of the VCS table ApplicationParameters (application 1) that SELLEZO writes.
    /// </summary>
    internal enum AppParameterKey
    {
        Key205SellezoRequired = 205
    }
}
