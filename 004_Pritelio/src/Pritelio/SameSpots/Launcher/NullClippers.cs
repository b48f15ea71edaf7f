/*
 * Supplies an IClippers in which all five clipper properties throw NotImplementedException when
 * read. The class holds no state, so a caller given this object can never obtain any clipper from
 * it.
 */
using CALTADEX.Deprecated.ClipGallery;
using CALTADEX.Deprecated.SameSpotsClippers;

namespace Pritelio.SameSpots.Launcher
{
    public class NullClippers : IClippers
    {
        public WinFormsControlClipper WinFormsControl { get { throw new System.NotImplementedException(); } }
        public FrameworkElementClipper FrameworkElement { get { throw new System.NotImplementedException(); } }
        public DelegateTableClipper TableFromDelegate { get { throw new System.NotImplementedException(); } }
        public DataGridViewTableClipper DataGridView { get { throw new System.NotImplementedException(); } }
        public DataGridTableClipper DataGrid { get { throw new System.NotImplementedException(); } }
    }
}
