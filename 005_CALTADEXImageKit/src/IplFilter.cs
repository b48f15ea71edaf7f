/*
 * Image filter choices with fixed integer codes, zero meaning no filter.
 */
namespace CALTADEX.ImageKit {
    public enum IplFilter {

        None = 0,

        SobelVerticalThree = 2,
        SobelHorizontalThree = 3,

        GaussianFive = 7,
    }
}
