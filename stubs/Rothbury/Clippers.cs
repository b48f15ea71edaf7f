// Stand-in for the host program's clip gallery copiers of controls and tables, which no part holds.
namespace CALTADEX.Deprecated.ClipGallery
{
    public class WinFormsControlClipper { }
    public class FrameworkElementClipper { }
    public class DelegateTableClipper { }
    public class DataGridViewTableClipper { }
    public class DataGridTableClipper { }
}

namespace CALTADEX.Deprecated.SameSpotsClippers
{
    using CALTADEX.Deprecated.ClipGallery;

    public interface IClippers
    {
        WinFormsControlClipper WinFormsControl { get; }
        FrameworkElementClipper FrameworkElement { get; }
        DelegateTableClipper TableFromDelegate { get; }
        DataGridViewTableClipper DataGridView { get; }
        DataGridTableClipper DataGrid { get; }
    }
}
