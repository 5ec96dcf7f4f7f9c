/*
 * Zero covers both success members, which compare equal; failures run -1 to -4.
 */
namespace Phx.Components.Infrastructure
{
    public enum SintralCheck2ResultCode
    {
        Success = 0,

        SuccessWithTpErrors = 0,

        FatalError = -1,

        LoadFailed = -2,

        QueryInformationFailed = -3,

        TpInternalFailed = -4,
    }
}
