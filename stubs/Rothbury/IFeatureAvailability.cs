// The host program's feature switches, as the launcher implements them; no part holds the interface.
namespace Pritelio.Rothbury.Common
{
    /// <summary>
    /// Which parts of the program a product offers.
    /// </summary>
    public interface IFeatureAvailability
    {
        bool RecombineLcmsFractionsAllowed { get; }
        bool SpotCheckAllowed { get; }
        bool ShowProteinInformation { get; }
        bool HideDataImportTicksAndCrosses { get; }
        bool AllowStatsCalculationsToBeCanceled { get; }
        bool ShowMolecularMassInformation { get; }
        bool AllowAutoReferenceSelection { get; }
        bool InformUserIfTheyHaveLotsOfRamOn32BitSystem { get; }
        bool DetectInAlignmentScreen { get; }
        bool CanUserSelectMaximumCharge { get; }
        bool HasIonMobility { get; }
        bool AmWatersVersion { get; }
        bool SupportsAbsoluteQuantitation { get; }
        bool AllowCustomerExperienceImprovementProgram { get; }
    }
}
