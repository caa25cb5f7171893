namespace SYRATO.SELLEZO.ServerApp_.Extensions
{
    /// <summary>
    /// The answer shape the page scripts read: {Success, Object, ErrorMessage}.
    /// </summary>
    public static class JsonResponseFactory
    {
        public static object SuccessResponse()
        {
            return new { Success = true };
        }

        public static object SuccessResponse(object referenceObject)
        {
            return new { Success = true, Object = referenceObject };
        }

        public static object ErrorResponse(string errorMessage)
        {
            return new { Success = false, ErrorMessage = errorMessage };
        }
    }
}
