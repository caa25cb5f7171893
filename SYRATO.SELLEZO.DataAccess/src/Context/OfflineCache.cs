namespace SYRATO.SELLEZO.DataAccess_.Context
{
    public class OfflineCache
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
