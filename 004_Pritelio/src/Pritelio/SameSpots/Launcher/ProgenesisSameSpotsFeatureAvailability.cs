/*
 * Answers the host's feature questions with fixed values; there is no state, so nothing can change
 * per experiment or at run time. Six of the fourteen flags are on: SpotCheck, protein and
 * molecular mass information, automatic reference selection, detection in the alignment screen,
 * and the customer experience programme.
 */
using Pritelio.Rothbury.Common;
using Pritelio.Rothbury.Hornet;

namespace Pritelio.SameSpots.Launcher
{
    /// <summary>
    /// Feature availability for SameSpots functionality.
    /// </summary>
    public class ProgenesisSameSpotsFeatureAvailability : IFeatureAvailability
    {
        public bool RecombineLcmsFractionsAllowed
        {
            get { return false; }
        }

        /// <summary>
        /// This agrees with AllowSpotCheck returning true in ProgenesisExperimentManager, so the
        /// SpotCheck paths there are reachable.
        /// </summary>
        public bool SpotCheckAllowed
        {
            get { return true; }
        }

        public bool ShowProteinInformation
        {
            get { return true; }
        }

        public bool HideDataImportTicksAndCrosses
        {
            get { return false; }
        }

        public bool AllowStatsCalculationsToBeCanceled
        {
            // False means that statistics calculations, once started, cannot be cancelled by the
            // user.
            get { return false; }
        }

        public bool ShowMolecularMassInformation
        {
            get { return true; }
        }

        public bool AllowAutoReferenceSelection
        {
            get { return true; }
        }

        public bool InformUserIfTheyHaveLotsOfRamOn32BitSystem
        {
            get { return false; }
        }

        public bool DetectInAlignmentScreen
        {
            get { return true; }
        }

        public bool CanUserSelectMaximumCharge
        {
            get { return false; }
        }

        public bool HasIonMobility
        {
            get { return false; }
        }

        public bool AmWatersVersion
        {
            get { return false; }
        }

        public bool SupportsAbsoluteQuantitation
        {
            get { return false; }
        }

        public bool AllowCustomerExperienceImprovementProgram
        {
            get { return true; }
        }
    }
}
