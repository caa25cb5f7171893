namespace SYRATO.SELLEZO.DataAccess_.Context
{
    public class LanguageForTranslation
    {
        public string LanguageCode { get; set; }
    }
}
