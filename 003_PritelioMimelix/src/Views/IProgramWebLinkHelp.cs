namespace Pritelio.Mimelix.Views
{
    // These methods are the public API for displaying help related to the overall program, and not a specific Data Provider Add On.
    // Program version and run mode are transparently accounted for.

    public interface IProgramWebLinkHelp
    {
        HelpPopupLinkId ImportDataWebLinkId { get; }
        HelpPopupLinkId ExperimentDesignWebLinkId { get; }
        void ShowNormalisationHelp();
        void ShowDetectionParametersHelp();
        void ShowTaggingHelp();
        void ShowImportDataFormatsHelp();
        void ShowInclusionListFormatsHelp();
        void ShowAlignmentReferenceHelp();
        void ShowReviewChromatographyHelp();
        void ShowRemoveRunImportedWithWarningsDecisionHelp();
        void ShowWhy64BitIsImportantHelp();
        void ShowGasPhaseFractionationHelp();
        void ShowAddOnHelp(AddOnType addOnType, string addOnVersion, string addOnIdentifier);
        void ShowMoreAboutProductImprovmentProgram();
    }
}
