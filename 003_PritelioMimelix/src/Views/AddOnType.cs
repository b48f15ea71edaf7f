/*
 * Kinds of add-on; IProgramWebLinkHelp.ShowAddOnHelp takes one to pick help.
 */
namespace Pritelio.Mimelix.Views
{
    public enum AddOnType
    {
        DataImport,
        IonSearch,
        InclusionList
    }
}
