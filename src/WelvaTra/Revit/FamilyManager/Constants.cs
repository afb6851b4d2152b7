/*
 * Defines one internal string constant that code in this assembly can share.
 */
namespace WelvaTra.Revit.FamilyManager
{
    internal static class Constants
    {
        internal const string FamilyManager = "FamilyManager";
    }
}
