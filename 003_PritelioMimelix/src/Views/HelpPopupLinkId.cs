namespace Pritelio.Mimelix.Views
{
    // All of the possible popups that need lookup
    // Multiple help articles could be mapped to the same Web page for localization
    // Localized versions of the help content can use different URL's
    public enum HelpPopupLinkId
    {
        Invalid,
        SameSpotsExperimentDesign
    }
}
