/*
 * Declares SqliteHelper, an empty class with only a parameterless constructor.
 */
namespace UltData.Helper
{
    public class SqliteHelper
    {
        public SqliteHelper()
        {
        }
    }
}
