namespace WelroVo.Project.Library
{
    /// <summary>
    /// What a token of a scanned line starts for parameter help: a method name, the parameter
    /// list, the next parameter or the end of the list.
    /// </summary>
    public enum StartState
    {
        StartName,
        StartParameters,
        NextParameter,
        EndParameters,
    }
}
