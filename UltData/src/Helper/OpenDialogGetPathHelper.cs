/*
 * Declares OpenDialogGetPathHelper, a public class with no members.
 */
namespace UltData.Helper
{
    public class OpenDialogGetPathHelper
    {
    }
}
