namespace WcfDiscoveryHelperCli
{
    /// <summary>
    /// Exit status of the tool; SYRATO.WcfDiscoveryHelper treats every value but NoError as failure.
    /// </summary>
    public enum ExitCode
    {
        NoError = 0,
        ErrorWhileParsingCommandLineArguments = 1,
        ErrorInGetWcfServicesInfo = 2
    }
}
