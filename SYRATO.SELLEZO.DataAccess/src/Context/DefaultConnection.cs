namespace SYRATO.SELLEZO.DataAccess_.Context
{
    public class DefaultConnection
    {
        public int DatabaseType { get; set; }

        public virtual Connection Connection { get; set; }
    }
}
